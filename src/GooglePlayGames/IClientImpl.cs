/*
 * Internal platform-side contract: build a platform configuration from client settings, fetch
 * player stats for a native client pointer through a status-code callback, set popup gravity, and
 * create a token client.
 */
using System;
using Google.Developers;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);
		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
		TokenClient CreateTokenClient(bool reset);
	}
}
