/*
 * Records one portal action with its flag-style type, start and end times, and message. SetType
 * ORs flags in and RemoveType clears them with AND NOT, so removing an absent flag leaves the type
 * unchanged. GetCopy wraps the shallow, overridable Clone.
 */
using System;

namespace MembershipModels.Tracker
{
	public class PortalAction : ICloneable
	{
		public static PortalActionType SetType(PortalActionType mainType, PortalActionType valueToSet)
		{
			return mainType | valueToSet;
		}

		public static PortalActionType RemoveType(PortalActionType mainType, PortalActionType valueToRemove)
		{
			return mainType & ~valueToRemove;
		}

		public PortalActionType ActionType     { get; set; }
		public DateTime         Started        { get; set; }
		public DateTime         Ended          { get; set; }
		public PortalActionMessage ActionMessage  { get; set; }

		public PortalAction GetCopy()
		{
			return (PortalAction)Clone();
		}

		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
