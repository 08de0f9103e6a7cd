/*
 * The numeric values don't follow declaration order: HighIntermediate is 9, so comparing by number
 * ranks it above EducatedFluency.
 */
namespace MembershipServicesClient
{
  public enum UserConversationalLevel
  {
    Beginner = 0,
    Elementary = 1,
    Intermediate = 2,
    HighIntermediate = 9,
    Advanced = 3, 
    PracticalFluency = 4, 
    GeneralFluency = 5, 
    EducatedFluency = 6
  }
}
