// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): base of the client managers.
using System;
using System.Collections.Generic;
using SkyVu.Common.Client.Network.StateObjects;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client
{
	/// <summary>
	/// Calls the game network's services through the proxy handed to it.
	/// </summary>
	public abstract class LiveopsClientApiService
	{
		protected ISkyVuNetworkProxy _proxy;

		protected LiveopsClientApiService(ISkyVuNetworkProxy proxy)
		{
			_proxy = proxy;
		}

		/// <summary>
		/// Calls a service that answers with a list and hands the list (null for "null") to success.
		/// </summary>
		protected void CallForList<TRequest, TResult>(Services service, TRequest request, Action<List<TResult>> success, Action<string> failure)
			where TRequest : BaseEntity
			where TResult : BaseEntity, new()
		{
			_proxy.CallService(service, request, (json) =>
			{
				if (success != null)
				{
					success(_proxy.GetEntities<TResult>(json));
				}
			}, failure);
		}

		/// <summary>
		/// For the getters polled until they return true: the first poll starts the call, the polls
		/// while it runs return false, and once it has ended the poll returns true with the list, or
		/// with null after a failure (the next poll then calls again). A list received is kept and
		/// returned to every later poll.
		/// </summary>
		protected bool PollList<TRequest, TResult>(ServiceCallState<List<TResult>> state, Services service, TRequest request, ref List<TResult> result)
			where TRequest : BaseEntity
			where TResult : BaseEntity, new()
		{
			switch (state.Status)
			{
				case StatusType.Succeeded:
					result = state.Result;
					return true;
				case StatusType.Failed:
					state.Status = StatusType.NotStarted;
					result = null;
					return true;
				case StatusType.Pending:
					return false;
			}

			state.Status = StatusType.Pending;
			CallForList<TRequest, TResult>(service, request, (list) =>
			{
				state.Result = list;
				state.Status = StatusType.Succeeded;
			}, (error) =>
			{
				state.Status = StatusType.Failed;
			});
			return false;
		}
	}
}
