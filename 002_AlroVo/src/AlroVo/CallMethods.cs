/*
 * Wraps three network requests, each built the same way: fill a request entity, then pass it with
 * a service type to SkyVuNetworkProxy.Instance.CallService along with a success lambda and the
 * caller's failure callback. The success lambda either parses the returned JSON into entities or
 * hands the raw JSON back. The class holds no state, so the methods can be called in any order.
 * Results and errors arrive only through the callbacks.
 */
using System;

using System.Collections.Generic;

using SkyVuEngine.SkyVuNetwork.Client;
using SkyVu.Common.Enums;
using SkyVu.Common;

using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace AlroVo
{
    public class CallMethods
    {      
        /// <summary>
        /// Sends a UserEntity, not a BuddyRequestEntity, to the BuddyRequest service. On success
        /// the JSON is parsed with GetEntities into a list of BuddyRequestEntity for
        /// finishedCallback.
        /// </summary>
        public void GetBuddyRequests(
            int userId,
            Action<List<BuddyRequestEntity>> finishedCallback,
            Action<string> failureCallback)
        {
            var proxy = SkyVuNetworkProxy.Instance;
            var serviceType = Services.BuddyRequest;

            var buddyRequestEntity = new UserEntity();
            buddyRequestEntity.UserId = userId;
            buddyRequestEntity.GamerTag = "."; // required...

            // failureCallback is passed through unwrapped, so any error string from the proxy
            // reaches the caller unchanged.
            proxy.CallService (
                serviceType, 
                buddyRequestEntity, 
                (json) => {              
                    // hope that the entities are all a list of buddy requests...
                    finishedCallback(
                        SkyVuNetworkProxy.Instance.GetEntities<BuddyRequestEntity>(json)
                    );
                },            
                failureCallback);

        }

        /// <summary>
        /// Posts a BuddyRequestEntity linking the requester to the requested user to the Buddy
        /// service. The Games enum and MethodTypes.POST are sent as their integer values.
        /// </summary>
        public void CreateBuddy(int requestedUser, 
            int requesterUser, 
            Games game, 
            Action<string> finishedCallback, 
            Action<string> failureCallback)
        {
            var proxy = SkyVuNetworkProxy.Instance;
            var serviceType = Services.Buddy;

            // this is an update / set status... not a get.
            var buddyRequestEntity = new BuddyRequestEntity();
            buddyRequestEntity.RequestedUserId = requestedUser;
            buddyRequestEntity.RequesterUserId = requesterUser;
            buddyRequestEntity.GameId = (Int32) game;
            buddyRequestEntity.MethodType = (Int32) MethodTypes.POST; 
            

            proxy.CallService(
                serviceType,
                buddyRequestEntity,
                (json) =>
                {
                    // The raw JSON response is returned without parsing, so the caller decides how
                    // to read it.
                    finishedCallback(json);
                },
                failureCallback);

        }
        
        /// <summary>
        /// Sends a NewsFeedEntity carrying the given id, body and title to the NewsFeed service. A
        /// successful response is parsed with GetEntity into a single NewsFeedEntity.
        /// </summary>
        public void GetNewsFeed(
            int newsFeedId,
            string body,
            string title,
            Action<NewsFeedEntity> finishedCallback,
            Action<String> failureCallback)
        {
            var proxy = SkyVuNetworkProxy.Instance;
            var serviceType = Services.NewsFeed;

            var newsFeedEntity = new NewsFeedEntity();
            newsFeedEntity.NewsFeedId = newsFeedId;
            newsFeedEntity.Body = body;
            newsFeedEntity.Title = title;

            newsFeedEntity.UserId = 1;// default since it does nto matter
            newsFeedEntity.Catalog = "CATALOG_ID_PLACEHOLDER"; //default since it does not matter

            proxy.CallService(
                serviceType,
                newsFeedEntity,
                (json) =>
                {
                    // execute finished callback...
                    finishedCallback(SkyVuNetworkProxy.Instance.GetEntity<NewsFeedEntity>(json));
                },
                failureCallback);
        }
        
    }
}
