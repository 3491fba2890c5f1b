/*
 * Delegate that reports progress for an id and answers through a bool callback.
 */
using GooglePlayGames.BasicApi;
using System;
using UnityEngine;

namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
