/*
 * Two-value enum in which Granular is 0 and Mergeable is 1.
 */
namespace MembershipServicesClient
{

  public enum ResourceUpdateType
  {
    Granular,
    Mergeable    
  }
}
