// Stand-in for the game's server, which can't be had here. It keeps accounts in memory and sends
// text messages and mails by writing them to the log. A code it sends never comes back in an
// answer: it checks the code that comes with an activation or a password reset. While the device
// has no network, a request gets no answer: its callback is handed null.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameNetworkingManager : MonoBehaviour
{
    private class Account
    {
        public bool mIsActivated;
        public string mName;
        public string mPassword;
        public string mCode;
    }

    private readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();

    public void IsPlayerActivated(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => Reply(Find(userID)?.mIsActivated == true));
    }

    public void IsPlayerRegisterd(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => Reply(Find(userID)?.mPassword != null));
    }

    /// <summary>A number gets a code by text message; an e-mail gets its activation mail and counts as activated.</summary>
    public void RegisterPlayer(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            bool isEmail = userID.Contains("@");
            mAccounts[userID] = new Account { mIsActivated = isEmail };
            if (!isEmail) return SendCode(userID);
            Debug.Log("Mail to " + userID + ": follow the link in this mail to activate your account.");
            return Reply(true);
        });
    }

    // Answers carry no code, so the client has none to hand in; the server keeps its own.
    public void SetOTP(string otp) { }

    public void SetActivationStatus(string userID, string code, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            Account account = Find(userID);
            bool isRightCode = IsCodeSent(account, code);
            if (isRightCode) account.mIsActivated = true;
            return Reply(isRightCode);
        });
    }

    public void ResendOTP(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => Find(userID) == null ? Reply(false) : SendCode(userID));
    }

    public void ForgotPassword(string userID, Action<ServerResponse> callBack) { ResendOTP(userID, callBack); }

    public void AddUserDetails(string userID, string password, string userName, UserGender gender, string extra, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            Account account = Find(userID);
            if (account == null) return Reply(false);
            account.mName = userName;
            account.mPassword = password;
            return Reply(true, new Dictionary<string, object> { { "session_token", Guid.NewGuid().ToString("N") } });
        });
    }

    public void LoginPlayer(string userID, string password, Action<ServerResponse> callBack)
    {
        Request(callBack, () => Reply(password != null && Find(userID)?.mPassword == password));
    }

    public void ResetPassword(string userID, string code, string newPassword, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            Account account = Find(userID);
            bool isRightCode = IsCodeSent(account, code);
            if (isRightCode) account.mPassword = newPassword;
            return Reply(isRightCode);
        });
    }

    private Account Find(string userID)
    {
        return mAccounts.TryGetValue(userID, out Account account) ? account : null;
    }

    /// <summary>True when the code is the last one sent to the account.</summary>
    private static bool IsCodeSent(Account account, string code)
    {
        return account != null && account.mCode != null && code == account.mCode;
    }

    private ServerResponse SendCode(string userID)
    {
        string code = UnityEngine.Random.Range(100000, 1000000).ToString();
        mAccounts[userID].mCode = code;
        Debug.Log((userID.Contains("@") ? "Mail to " : "Text message to ") + userID + ": your verification code is " + code);
        return Reply(true);
    }

    private static ServerResponse Reply(bool success, Dictionary<string, object> data = null)
    {
        return new ServerResponse { m_status = success ? eResponseStatus.Success : eResponseStatus.Failure, m_data = data ?? new Dictionary<string, object>() };
    }

    private static void Request(Action<ServerResponse> callBack, Func<ServerResponse> answer)
    {
        callBack(Application.internetReachability == NetworkReachability.NotReachable ? null : answer());
    }
}
