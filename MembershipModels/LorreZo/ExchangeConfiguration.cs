/*
 * Holds one learner's dialog-exchange settings (gender, singular and plural second person, region,
 * level), which are persisted with protobuf and watched by UI code. Each persisted setter except
 * Level stores the value, raises PropertyChanged for itself and then for Codified, and then calls
 * the static PropertyValueChanged hook. ToString builds the readable Codified text, and SortString
 * builds a fixed-width key from short codes. SecondPersonSingular and SecondPersonPlural are the
 * enums nested in ApolinarDataItem, brought in by the using static directive.
 */
using MembershipModels.Pares;
using ProtoBuf;
using System;
using System.ComponentModel;

namespace MembershipModels.LorreZo
{
    using static ApolinarDataItem;

    [ProtoContract]
    public class ExchangeConfiguration : INotifyPropertyChanged, ICloneable
    {
        private LanguageGender            gender;
        private SecondPersonSingular      secondPerson;
        private SecondPersonPlural        secondPersPlural;
        private SpanishColloquialRegion   region;
        private string                    codified;

        /// <summary>
        /// Static, so one subscriber list serves all instances; the setters call it even when no
        /// PropertyChanged handler is attached.
        /// </summary>
        public static Action PropertyValueChanged;

        [ProtoMember(1350)]
        public LanguageGender Gender
        {
            get { return gender; }
            set
            {
                gender = value;
                OnPropertyChanged("Gender");
                PropertyValueChanged?.Invoke();
            }
		}

		[ProtoMember(1351)]
		public SecondPersonSingular SecondPerson
        {
            get { return secondPerson; }
            set 
            {
                secondPerson = value;
                OnPropertyChanged("SecondPerson");
                PropertyValueChanged?.Invoke();
            }
		}

		[ProtoMember(1352)]
		public SecondPersonPlural SecondPersPlural
		{
			get { return secondPersPlural; }
			set 
            {
                secondPersPlural = value;
                OnPropertyChanged("SecondPersPlural");
                PropertyValueChanged?.Invoke();
            }
		}

        /// <summary>
        /// Goes through the setters, so this raises two rounds of notifications, plural first.
        /// </summary>
        public void DefaultTheSecondPersonProperties()
        {
            SecondPersPlural = SecondPersonPlural.None;
            SecondPerson = SecondPersonSingular.None;
        }

        public Boolean UsesVosotros { get { return secondPersPlural == SecondPersonPlural.Vosotros; } }

		[ProtoMember(1354)]
		public SpanishColloquialRegion Region
		{
			get { return region; }
			set 
            {
                region = value;
                OnPropertyChanged("Region");
                PropertyValueChanged?.Invoke();
            }
		}

        /// <summary>
        /// Unlike the other persisted properties, setting this raises no notification, and it is
        /// not part of Codified or SortString.
        /// </summary>
        [ProtoMember(1355)]
        public Int32 Level { get; set; }

        /// <summary>
        /// Assignments are discarded; every read recomputes the text from ToString.
        /// </summary>
        public String Codified { get => ToString(); set { } }

		/// <summary>
		/// Only qualifying parts appear, each followed by ", "; for example Mexico, Female, Tu and
		/// no plural give "Mexico, Female, Tu, ". When no part qualifies, the result is empty.
		/// </summary>
		public override String ToString()
		{
            String s = "";

            if (Region == SpanishColloquialRegion.Mexico || Region == SpanishColloquialRegion.Spain)
			{
                s += Region.ToString() + ", ";
			}

            if (Gender != LanguageGender.NotRelevant)
            {
                s += Gender.ToString() + ", ";
            }

            if (SecondPerson != SecondPersonSingular.None)
            {
                s += SecondPerson.ToString() + ", ";
            }

            if (SecondPersPlural != SecondPersonPlural.None)
            {
                s += SecondPersPlural.ToString() + ", ";
            }

			return s; 
		}

		/// <summary>
		/// The first code comes from SecondPersPlural (Vos/Uds) and the second from SecondPerson
		/// (Ud/Tú), so Spain, Vosotros and Tu give "Es, Vos, Tú". Blank codes keep the widths of
		/// the real codes. Assignments are ignored.
		/// </summary>
		public String SortString
        {
			get
            {
				String s = String.Empty;

				s += GetRegionCode() + ", " + GetSecondPersonSingularCode() + ", " + GetSecondPersonPluralCode();

				return s;
			}
            set { }
		}

		private String GetRegionCode()
		{
			switch (Region)
			{
				case SpanishColloquialRegion.Mexico:
					return "Mx";
				case SpanishColloquialRegion.Spain:
					return "Es";
				default:
					return "  ";
			}
		}

		private String GetGenderCode()
		{
			switch (Gender)
			{
				case LanguageGender.Male:
					return "M";
				case LanguageGender.Female:
					return "F";
				default:
					return " ";
			}
		}

		private String GetSecondPersonSingularCode()
		{
			switch (SecondPersPlural)
			{
				case SecondPersonPlural.Vosotros:
					return "Vos";
				case SecondPersonPlural.Ustedes:
					return "Uds";
				default:
					return "   ";
			}
		}

		private String GetSecondPersonPluralCode()
		{
			switch (SecondPerson)
			{
				case SecondPersonSingular.Usted:
					return "Ud";
				case SecondPersonSingular.Tu:
					return "Tú";
				default:
					return "  ";
			}
		}

		public ExchangeConfiguration Copy()
		{
			return (ExchangeConfiguration)Clone();
		}

		/// <summary>
		/// Shallow copy: the PropertyChanged backing delegate is copied too, so the clone starts
		/// with the same subscribers.
		/// </summary>
		public object Clone()
		{
			return (ExchangeConfiguration)MemberwiseClone();
		}

		/// <summary>
		/// Nothing is raised when there are no subscribers; Codified is re-announced on every
		/// change because it is built from the changed fields.
		/// </summary>
		private void OnPropertyChanged(String prop)
		{
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
                PropertyChanged(this, new PropertyChangedEventArgs("Codified"));
            }
        }

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
