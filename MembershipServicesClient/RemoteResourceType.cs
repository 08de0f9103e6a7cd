/*
 * An enum of fourteen resource names, numbered from 0 (CollinsAPI) to 13 (WebDictionaryUrls) in
 * declaration order.
 */
namespace MembershipServicesClient
{
  public enum RemoteResourceType
  {
    CollinsAPI,
    PollyAPI,
    MemberPressAPI,
    POMembership,
    POMembershipRegistration,
    FlashcardsDataStore,
    TrackerDataStore,
    DorreTorMetaData,
    CustomerSupportEmail,
    S3InstallPackages,
    VoicesCondpFiles,
    VoicesConversations,
    VoicesFeatures,
    WebDictionaryUrls    
  }
}
