/*
 * Syncs asset loads across a UNet session. The local player loads through LocalAssetLoader and
 * sends the load request as JSON to the server in a command. The server stores it in the loadData
 * SyncVar, and other clients load the same asset in the hook. Serialisation writes and reads that
 * one SyncVar under dirty bit 1.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using SOLBENIX.JSON;

namespace SOLBENIX {
	[RequireComponent(typeof(LocalAssetLoader))]
	public class UNetAssetLoader : NetworkBehaviour {

		[SyncVar(hook="OnLoadData")]
		public string loadData;

		void Start() {

			// Initial-state deserialisation sets loadData without calling the hook, so Start
			// replays it for objects that arrive with data already set.
			if (loadData != null && loadData != string.Empty) {
				OnLoadData(loadData);
			}
		}

		[Command]
		public void CmdLoadData(string dataJson) {

			NetworkloadData = dataJson;
		}

		void OnLoadData(string dataJson) {

			// The local player skips this because Load already loaded the asset on its side.
			if (!isLocalPlayer) {
				ObjectParser.Load<UNetLoadData>(dataJson)
				.Then(data => GetComponent<LocalAssetLoader>().Load(data.url, data.options))
				.Match(_ => OnLoaded(), (err) => Debug.LogError(err));
			}

		}

		public Promise<AssetInfo> Load(Uri url, LoadOptions options = null) {

			if (isLocalPlayer) {
				
				// Only the local player sends the command; every caller still loads locally below.
				CallCmdLoadData(ObjectParser.Save(new UNetLoadData() {url = url, options = options}));
			}
			
			Promise<AssetInfo> loaded = GetComponent<LocalAssetLoader>().Load(url, options);
			loaded.MatchVal(_ => OnLoaded());
			return loaded;
		}

		public Promise<AssetInfo> Load(UserModel userModel, LoadOptions options = null) {

			return userModel.GetAssetUrl()
				.Then(url => Load(url, options));
		}

		public Promise<AssetInfo> Load(OutfitModel outfitModel, LoadOptions options = null) {

			return Look.Get(outfitModel)
				.Then(look => Load(look.assetUrl, options));
		}

		public virtual void OnLoaded() {} 
		
		private void UNetVersion () {}
		public string NetworkloadData {
			get {
				return loadData;
			}
			set {
				// When a local client is active, the hook runs directly here. The guard stops the
				// hook from re-entering through this setter.
				uint dirtyBit = 1 << 0;
				if (NetworkServer.localClientActive && !syncVarHookGuard) {
					syncVarHookGuard = true;
					OnLoadData(value);
					syncVarHookGuard = false;
				}
				SetSyncVar(value, ref loadData, dirtyBit);
			}
		}

		static protected void InvokeCmdCmdLoadData(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("Command CmdLoadData called on client.");
				return;
			}
			((UNetAssetLoader)obj).CmdLoadData(reader.ReadString());
		}

		public void CallCmdLoadData(string dataJson)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("Command function CmdLoadData called on server.");
				return;
			}
			// On a host, the command runs directly instead of going over the network.
			if (isServer)
			{
				CmdLoadData(dataJson);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdLoadData);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(dataJson);
			SendCommandInternal(networkWriter, 0, "CmdLoadData");
		}

		static int kCmdCmdLoadData = 1715569163;
		static UNetAssetLoader()
		{
			// Registers InvokeCmdCmdLoadData as the server handler for commands carrying this id.
			RegisterCommandDelegate(typeof(UNetAssetLoader), kCmdCmdLoadData, InvokeCmdCmdLoadData);
			NetworkCRC.RegisterBehaviour("UNetAssetLoader", 0);
		}
		
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			if (forceAll)
			{
				writer.Write(loadData);
				return true;
			}
			// Without forceAll, the dirty mask is always written; the return value says whether
			// loadData followed it.
			bool wroteDirtyBits = false;
			if ((syncVarDirtyBits & 1u) != 0u)
			{
				if (!wroteDirtyBits)
				{
					writer.WritePackedUInt32(syncVarDirtyBits);
					wroteDirtyBits = true;
				}
				writer.Write(loadData);
			}
			if (!wroteDirtyBits)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
			}
			return wroteDirtyBits;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (initialState)
			{
				loadData = reader.ReadString();
				return;
			}
			// Incremental updates pass the new value to the hook instead of assigning loadData
			// here.
			uint dirtyBits = reader.ReadPackedUInt32();
			if ((dirtyBits & 1u) != 0u)
			{
				OnLoadData(reader.ReadString());
			}
		}

		// SERIALIZATION

		private class UNetLoadData {

			public Uri url;
			public LoadOptions options;
		}
	}
}
