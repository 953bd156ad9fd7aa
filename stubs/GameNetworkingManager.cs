// Stand-in for the game's server, which can't be had here. It keeps accounts in memory and sends
// text messages and mails by writing them to the log. While the device has no network, a request
// gets no answer: its callback is handed null.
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
    }

    private readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
    private string mOTP;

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
            if (!isEmail) return Reply(true, SendCode(userID));
            Debug.Log("Mail to " + userID + ": follow the link in this mail to activate your account.");
            return Reply(true);
        });
    }

    public void SetOTP(string otp) { mOTP = otp; }

    public bool ValidateUserEnteredOTP(string enteredOTP) { return mOTP != null && enteredOTP == mOTP; }

    public void SetActivationStatus(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            Account account = Find(userID);
            if (account != null) account.mIsActivated = true;
            return Reply(account != null);
        });
    }

    public void ResendOTP(string userID, Action<ServerResponse> callBack)
    {
        Request(callBack, () => Find(userID) == null ? Reply(false) : Reply(true, SendCode(userID)));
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

    public void ResetPassword(string userID, string newPassword, Action<ServerResponse> callBack)
    {
        Request(callBack, () => {
            Account account = Find(userID);
            if (account != null) account.mPassword = newPassword;
            return Reply(account != null);
        });
    }

    private Account Find(string userID)
    {
        return mAccounts.TryGetValue(userID, out Account account) ? account : null;
    }

    private static Dictionary<string, object> SendCode(string userID)
    {
        string code = UnityEngine.Random.Range(100000, 1000000).ToString();
        Debug.Log((userID.Contains("@") ? "Mail to " : "Text message to ") + userID + ": your verification code is " + code);
        return new Dictionary<string, object> { { "otp", code } };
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
