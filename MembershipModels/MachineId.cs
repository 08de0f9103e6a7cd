/*
 * Identifies a machine by id and name; IsMatch needs both to agree.
 */
using System;

namespace MembershipModels
{
    public class MachineId
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Reference { get; set; }

        public bool IsMatch(string id, string name)
        {
            // The id must match exactly, while the name comparison ignores case; a null argument
            // throws.
            return id.Equals(Id) && name.Equals(Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

}
