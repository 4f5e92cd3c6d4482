namespace GooglePlayGames.BasicApi
{
    /**
     * Handles invitations received.
     * @param invitation the invitation.
     * @param shouldAutoAccept wether the Invitation is to be automatically
     * accepted or not.
     */
    public delegate void InvitationReceivedDelegate(
        Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
