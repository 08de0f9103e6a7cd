/*
 * Two small enums, each numbered from 0 in declaration order.
 */
namespace MembershipServicesClient
{
  public enum Postponement{ 
    None,
    Allowable,
    Must
  }


  public enum BinaryFileType
  {
    Image,
    Sound,
    PortalMessage
  }
}
