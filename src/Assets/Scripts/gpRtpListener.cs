/*
 * A lazily created singleton that is also the listener for Google Play Games real-time rooms. The
 * UI first registers delegates. startQuickMatch, startInvitation or acceptInvitation then reset
 * per-match state through newRoom and request a one-opponent room with this object as listener.
 * The platform calls the On* methods, which record progress, isInRoom, isHost, the opponent's name
 * and the received result, and then forward to whichever delegates are set. Match data travels as
 * space-separated UTF-8 text commands sent reliably to the whole room.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

public class gpRtpListener : RealTimeMultiplayerListener
{
    /// <summary>
    /// Returning true lets an auto-accept invitation be joined; returning false, or having no
    /// delegate, ignores it.
    /// </summary>
    public delegate bool invitationAcceptedCallback();
    public delegate void invitationCallback();
    public delegate void roomWaitCallback(float percent);
    public delegate void roomInitCallback(int line, int mode, int musicId);
    public delegate void roomConnectCallback(bool success);
    public delegate void gameScoreCallback(long score);
    public delegate void gameResultCallback(long score, int cool, int good, int bad);
    public delegate void roomLeftCallback();

    private static gpRtpListener _instance;
    public static gpRtpListener getInstance()
    {
        if (_instance == null)
        {
            _instance = new gpRtpListener();
        }
        return _instance;
    }

    public bool isHost;
    public bool recvResult;
    public long recvResultScore;
    public bool bIsMyWin;

    private float progress = 0f;
    private bool isMyInvite = false;
    private bool isInRoom = false;
    private string vsName = string.Empty;
    private Invitation lastInvitation;

    private invitationAcceptedCallback acceptedCallback;
    private invitationCallback invitedCallback;
    private roomWaitCallback waitCallback;
    private roomInitCallback initCallback;
    private roomConnectCallback connectCallback;
    private gameScoreCallback scoreCallback;
    private gameResultCallback resultCallback;
    private roomLeftCallback leftCallback;

    public void setInvitationReceive(invitationAcceptedCallback accepted, invitationCallback invited)
    {
        acceptedCallback = accepted;
        invitedCallback = invited;
        // Both stored delegates only take effect through OnInvitationReceived, which this
        // registers with the platform.
        PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
    }
    public void setInvitationCallback(invitationCallback invited) { invitedCallback = invited; }
    public void setRoomWaitCallback(roomWaitCallback cb) { waitCallback = cb; }
    public void setRoomInitCallback(roomInitCallback cb) { initCallback = cb; }
    public void setRoomConnectCallback(roomConnectCallback cb) { connectCallback = cb; }
    public void setGameScoreCallback(gameScoreCallback cb) { scoreCallback = cb; }
    public void setGameResultCallback(gameResultCallback cb) { resultCallback = cb; }
    public void setRoomLeftCallback(roomLeftCallback cb) { leftCallback = cb; }

    /// <summary>
    /// Clears only the in-game delegates; the invitation and room-setup delegates stay set for the
    /// next match.
    /// </summary>
    public void resetAllCallbacks()
    {
        scoreCallback = null;
        resultCallback = null;
        leftCallback = null;
    }

    public Invitation getLastInvitation() { return lastInvitation; }
    public float getProgress() { return progress; }
    public bool getIsMyInvite() { return isMyInvite; }
    public bool getIsInRoom() { return isInRoom; }
    public string getVsName() { return vsName; }

    public void startQuickMatch()
    {
        newRoom(false);
        // One opponent minimum and maximum, and variant 0. State is reset before the request so
        // that no callback for the new room sees the previous match's values.
        PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, 0, this);
    }

    public void startInvitation()
    {
        newRoom(true);
        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, this);
    }

    /// <summary>
    /// Takes over connectCallback and clears lastInvitation, so the answered invitation is no
    /// longer pending.
    /// </summary>
    public void acceptInvitation(string invitationId, roomConnectCallback cb)
    {
        connectCallback = cb;
        lastInvitation = null;
        newRoom(false);
        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, this);
    }

    public void declineInvitation(string invitationId)
    {
        lastInvitation = null;
        PlayGamesPlatform.Instance.RealTime.DeclineInvitation(invitationId);
    }

    private void newRoom(bool myInvite)
    {
        isMyInvite = myInvite;
        isInRoom = false;
        isHost = false;
        progress = 0f;
        vsName = string.Empty;
        recvResult = false;
        recvResultScore = 0;
        bIsMyWin = false;
    }

    /// <summary>
    /// For example, sendInit(2, 1, 37) sends "I 2 1 37", which the receiver splits back on spaces.
    /// Numbers contain no spaces, so the fields stay aligned.
    /// </summary>
    public void sendInit(int line, int mode, int musicId) { send("I " + line + " " + mode + " " + musicId); }
    public void sendScore(long score) { send("S " + score); }
    public void sendResult(long score, int cool, int good, int bad) { send("R " + score + " " + cool + " " + good + " " + bad); }

    /// <summary>
    /// Outside a room the message is dropped, not queued.
    /// </summary>
    private void send(string msg)
    {
        if (isInRoom)
        {
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, Encoding.UTF8.GetBytes(msg));
        }
    }

    /// <summary>
    /// isInRoom is cleared first, so sends stop even before the platform reports OnLeftRoom.
    /// </summary>
    public void LeaveRoom()
    {
        isInRoom = false;
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    private void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
        // An auto-accept invitation is joined with the current connect delegate only if the
        // accepted delegate agrees. Other invitations are stored and announced, and with no
        // invited delegate they are neither stored nor answered.
        if (shouldAutoAccept)
        {
            if (acceptedCallback != null && acceptedCallback())
            {
                acceptInvitation(invitation.InvitationId, connectCallback);
            }
        }
        else if (invitedCallback != null)
        {
            lastInvitation = invitation;
            invitedCallback();
        }
    }

    public void OnRoomSetupProgress(float percent)
    {
        progress = percent;
        if (waitCallback != null) waitCallback(percent);
    }

    public void OnRoomConnected(bool success)
    {
        isInRoom = success;
        if (success)
        {
            // the first of the two participants by id is the host on both sides
            List<Participant> all = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            // With two participants, the opponent is the other index; for example, self at index 0
            // gives isHost true and vsName from all[1].
            isHost = all[0].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
            vsName = all[isHost ? 1 : 0].DisplayName;
        }
        if (connectCallback != null) connectCallback(success);
    }

    public void OnLeftRoom()
    {
        isInRoom = false;
        if (leftCallback != null) leftCallback();
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
        // an opponent that leaves gives a result of 0, as one that fails
        LeaveRoom();
        // The zero result is sent only when no real R message has arrived, so a real result is
        // never replaced by zero.
        if (!recvResult) receiveResult(0, 0, 0, 0);
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // For example, "R 1200 30 5 2" splits into verb R, score 1200, cool 30, good 5 and bad 2.
        // Unknown verbs are ignored.
        string[] w = Encoding.UTF8.GetString(data).Split(' ');
        switch (w[0])
        {
        case "I":
            if (initCallback != null) initCallback(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]));
            break;
        case "S":
            if (scoreCallback != null) scoreCallback(long.Parse(w[1]));
            break;
        case "R":
            // This goes through receiveResult even with no result delegate, so recvResult and
            // recvResultScore are still recorded.
            receiveResult(long.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
            break;
        }
    }

    private void receiveResult(long score, int cool, int good, int bad)
    {
        // The flag is set before the delegate runs, so a later disconnect adds no zero result.
        recvResult = true;
        recvResultScore = score;
        if (resultCallback != null) resultCallback(score, cool, good, bad);
    }
}
