using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class gpRtpListener
{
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
    }
    public void setInvitationCallback(invitationCallback invited) { invitedCallback = invited; }
    public void setRoomWaitCallback(roomWaitCallback cb) { waitCallback = cb; }
    public void setRoomInitCallback(roomInitCallback cb) { initCallback = cb; }
    public void setRoomConnectCallback(roomConnectCallback cb) { connectCallback = cb; }
    public void setGameScoreCallback(gameScoreCallback cb) { scoreCallback = cb; }
    public void setGameResultCallback(gameResultCallback cb) { resultCallback = cb; }
    public void setRoomLeftCallback(roomLeftCallback cb) { leftCallback = cb; }

    public void resetAllCallbacks()
    {
        scoreCallback = null;
        resultCallback = null;
        leftCallback = null;
    }

    public Invitation getLastInvitation() { return null; }
    public void acceptInvitation(string invitationId, roomConnectCallback cb) { }
    public void declineInvitation(string invitationId) { }
    public float getProgress() { return 0f; }
    public bool getIsMyInvite() { return false; }
    public bool getIsInRoom() { return false; }
    public string getVsName() { return string.Empty; }
    public void sendInit(int line, int mode, int musicId) { }
    public void sendScore(long score) { }
    public void sendResult(long score, int cool, int good, int bad) { }
    public void LeaveRoom() { }
}
