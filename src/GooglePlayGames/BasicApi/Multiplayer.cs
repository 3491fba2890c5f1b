namespace GooglePlayGames.BasicApi
{
    using System;

    /// <summary>
    /// Delegate type for receiving invitation callbacks.
    /// </summary>
    /// <param name="invitation">Information about the invitation.</param>
    /// <param name="shouldAutoAccept">True if the client should skip the waiting room.</param>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
