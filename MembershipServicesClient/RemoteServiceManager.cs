/*
 * Models online dependencies as a tree of RemoteSpace nodes: Internet at the root, POWS beneath
 * it, and Collins, AmazonS3, AmazonPolly, AmazonDynamoDB and MemberPress beneath POWS. Each node
 * lists the RemoteResourceType values it serves. RemoteServiceManager builds the tree once in its
 * constructor, then updates availability from an internet check or from a ping's connectivity
 * level. Setting a node's Available raises that node's ConnectionStatusChanged and pushes the same
 * value to every descendant, so clearing a parent clears its whole subtree. FindRemoteSpace lists
 * every space serving a given resource.
 */
using IxriRel;
using Newtonsoft.Json.Bson;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace MembershipServicesClient
{
    public class RemoteServiceManager
    {

        public event EventHandler<RemoteResourceConnectionChange> ConnectionStatusChanged;

        /// <summary>
        /// Root of the tree, the Internet node; every lookup and cascade starts here.
        /// </summary>
        private RemoteSpace _remoteSpaces;

        public RemoteServiceManager()
        {
            InitializeRemoteSpaces();
        }

        private void InitializeRemoteSpaces()
        {


            _remoteSpaces = new RemoteSpace(RemoteSpace.RemoteSpaceType.Internet);

            // create POWS space
            var powsRS = new RemoteSpace(RemoteSpace.RemoteSpaceType.POWS);
            this._remoteSpaces.Add(powsRS);

            // Dependents of POWS
            powsRS.Add(new RemoteSpace(RemoteSpace.RemoteSpaceType.Collins));
            powsRS.Add(new RemoteSpace(RemoteSpace.RemoteSpaceType.AmazonS3));
            powsRS.Add(new RemoteSpace(RemoteSpace.RemoteSpaceType.AmazonPolly));
            powsRS.Add(new RemoteSpace(RemoteSpace.RemoteSpaceType.AmazonDynamoDB));
            powsRS.Add(new RemoteSpace(RemoteSpace.RemoteSpaceType.MemberPress));


            // GetRemoteSpace searches depth-first from the root, so the children just added under
            // POWS are found; a type not in the tree would give null.
            var memberPressRs = _remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.MemberPress);
            memberPressRs.AddResource(RemoteResourceType.MemberPressAPI);
            memberPressRs.AddResource(RemoteResourceType.POMembershipRegistration);


            // POMembershipRegistration is also listed under MemberPress and FlashcardsDataStore
            // also under AmazonS3, so FindRemoteSpace returns two spaces for each of them.
            var amazonDbRs = _remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonDynamoDB);
            amazonDbRs.AddResource(RemoteResourceType.FlashcardsDataStore);
            amazonDbRs.AddResource(RemoteResourceType.TrackerDataStore);
            amazonDbRs.AddResource(RemoteResourceType.POMembership);
            amazonDbRs.AddResource(RemoteResourceType.POMembershipRegistration);
            

            var amazonPollyRs = _remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonPolly);
            amazonPollyRs.AddResource(RemoteResourceType.PollyAPI);

            var amazonS3Rs = _remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonS3);
            amazonS3Rs.AddResource(RemoteResourceType.FlashcardsDataStore);
            amazonS3Rs.AddResource(RemoteResourceType.VoicesCondpFiles);
            amazonS3Rs.AddResource(RemoteResourceType.VoicesConversations);
            amazonS3Rs.AddResource(RemoteResourceType.VoicesFeatures);
            amazonS3Rs.AddResource(RemoteResourceType.S3InstallPackages);


            var collinsRs = _remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.Collins);
            collinsRs.AddResource(RemoteResourceType.CollinsAPI);


            // Add resources to POWS
            powsRS.AddResource(RemoteResourceType.DorreTorMetaData);
            powsRS.AddResource(RemoteResourceType.CustomerSupportEmail);
            powsRS.AddResource(RemoteResourceType.WebDictionaryUrls);


            // The root starts as null, so this first assignment always counts as a change and
            // cascades the result to every space; no handler can be attached yet, so no event is
            // seen.
            this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.Internet).Available = ServiceClient.IsInternetConnectivityAvailable;


        }

        /// <summary>
        /// Example: FlashcardsDataStore yields AmazonS3 then AmazonDynamoDB, in the tree's
        /// depth-first order; a resource no space lists yields an empty list.
        /// </summary>
        public List<RemoteSpace> FindRemoteSpace(RemoteResourceType type)
        {
            return this._remoteSpaces.FindRemoteSpaces(type);
        }

        /// <summary>
        /// The setter acts only on a change, so repeating the same result raises no event and does
        /// not cascade again.
        /// </summary>
        public void VerifyInternetConnectivity()
        {
            var available = ServiceClient.IsInternetConnectivityAvailable;
            this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.Internet).Available = available;
            
        }

        /// <summary>
        /// The level is read as the furthest point reached, so only the spaces beyond it are marked
        /// unavailable. Collins is never cleared by the POWS level. AWS sets Internet true and
        /// cascades true to the whole tree, even when Internet was already true.
        /// </summary>
        public void UpdateStatusFromPing(ServiceClient.ServiceClientConnectivityLevel pingResult)
        {

            switch (pingResult)
            {
                // Internet false cascades to every space in the tree.
                case ServiceClient.ServiceClientConnectivityLevel.None:
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.Internet).Available = false;
                    break;
                // POWS false cascades to its five children; Internet keeps its value.
                case ServiceClient.ServiceClientConnectivityLevel.Internet:
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.POWS).Available = false;
                    break;
                // Each space is set on its own; one already false from an earlier ping or cascade
                // raises no second event.
                case ServiceClient.ServiceClientConnectivityLevel.POWS:
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.MemberPress).Available = false;
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonDynamoDB).Available = false;
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonPolly).Available = false;
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonS3).Available = false;

                    break;
                // MemberPress and Collins keep their values.
                case ServiceClient.ServiceClientConnectivityLevel.MemberPress:
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonDynamoDB).Available = false;
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonPolly).Available = false;
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.AmazonS3).Available = false;

                    break;
                case ServiceClient.ServiceClientConnectivityLevel.AWS:
                    this._remoteSpaces.GetRemoteSpace(RemoteSpace.RemoteSpaceType.Internet).Available = true;
                    // Cascaded also when Internet was already true, so spaces an earlier ping
                    // cleared come back.
                    this._remoteSpaces.CascadeAvailabilityToDependents(true);

                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Returns the live root held by the manager, so changes made through it act on the
        /// manager's tree.
        /// </summary>
        public RemoteSpace RemoteSpaceHierarchy
        {
            get { return this._remoteSpaces; }

        }



    }


    /// <summary>
    /// The RemoteSpace setter always fills Spaces with just the space whose value changed.
    /// </summary>
    public class RemoteResourceConnectionChange : System.EventArgs
    {
        public List<RemoteSpace> Spaces { get; set; }

    }

    /// <summary>
    /// Node of the availability tree: its child spaces, the resources it serves, and a three-state
    /// Available.
    /// </summary>
    public class RemoteSpace
    {
        public RemoteSpace()
        {
            Dependents = new List<RemoteSpace>();
            DependentResources = new List<RemoteResourceType>();
        }

        public RemoteSpace(RemoteSpaceType id):this()
        {
            this.Id = id;
        }




        public RemoteSpaceType Id { get; set; }


        /// <summary>
        /// null means not yet known; it stays null until this node or an ancestor is set.
        /// </summary>
        private bool? _available;

        public event EventHandler<RemoteResourceConnectionChange> ConnectionStatusChanged;


        public bool? Available
        {
            get { return _available; }
            set
            {

                // Nothing happens when the value is unchanged, including false on a space an
                // ancestor's cascade already cleared.
                if (_available != value)
                {
                    _available = value;

                    // Only this node's subscribers hear about the change; descendants updated by
                    // the cascade below raise no event.
                    if (ConnectionStatusChanged != null)
                    {
                        var evData = new RemoteResourceConnectionChange()
                        {
                            Spaces = new List<RemoteSpace>() { this }

                        };

                        ConnectionStatusChanged.Invoke(this, evData);
                    }

                    // Also rewrites this node's own field with the same value, then each
                    // descendant's.
                    CascadeAvailabilityToDependents(value);
                }
                
            }
        }

        /// <summary>
        /// Writes _available directly, bypassing the setter, so neither this node nor any
        /// descendant raises ConnectionStatusChanged and the unchanged-value check is skipped.
        /// </summary>
        internal void CascadeAvailabilityToDependents(bool? value)
        {
            _available = value;

            foreach (var d in this.Dependents)
            {
                d.CascadeAvailabilityToDependents(value);
            }
            
        }


        public List<RemoteSpace> Dependents { get; private set; }

        public List<RemoteResourceType> DependentResources { get; private set; }

        /// <summary>
        /// Dependents keep insertion order, which sets the search order of GetRemoteSpace and
        /// FindRemoteSpaces.
        /// </summary>
        public void Add(RemoteSpace rs)
        {
            Dependents.Add(rs);
        }

        public void AddResource(RemoteResourceType resource)
        {
            this.DependentResources.Add(resource);
        }

        /// <summary>
        /// Pre-order depth-first search returning the first node with id, or null when no node in
        /// this subtree has it; a duplicate id deeper in the tree is never reached.
        /// </summary>
        public RemoteSpace GetRemoteSpace(RemoteSpaceType id)
        {
            if (this.Id == id)
            {
                return this;
            }

            foreach (var d in this.Dependents)
            {
                var result = d.GetRemoteSpace(id);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

       

        /// <summary>
        /// Collects, in pre-order, every node in this subtree whose DependentResources contain
        /// resource; each node appears at most once even if it lists the resource twice.
        /// </summary>
        public List<RemoteSpace> FindRemoteSpaces(RemoteResourceType resource)
        {
            List<RemoteSpace> list = new List<RemoteSpace>();
            if (this.DependentResources.Contains(resource))
            {
                list.Add(this);
            }

            foreach (var d in this.Dependents)
            {
                var result = d.FindRemoteSpaces(resource);
                if (result.Count > 0)
                {
                    list.AddRange(result);
                }                
            }

            return list;
        }

        /// <summary>
        /// Used as each node's Id; GetRemoteSpace looks nodes up by it.
        /// </summary>
        public enum RemoteSpaceType
        {
            Internet, POWS, Collins, AmazonPolly, AmazonS3, AmazonDynamoDB, MemberPress

        }
    }
}
