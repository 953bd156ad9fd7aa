/*
 * Walks the registration window through its flows by typing into fields and clicking buttons by
 * name through Host, as a player would. Each test gets a new Host whose printed output is
 * discarded, and state is checked on the window's fields and on the log, which carries the
 * server's texts and mails and so the verification codes. ServerAccount prepares accounts directly
 * on the server, so a test can start from a known activated or registered user.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RegistrationTests : SceneTest
{
    private const string Number = "9876543210";
    private const string Mail = "player@mail.example";
    private readonly Host mHost;

    public RegistrationTests()
    {
        mHost = new Host(TextWriter.Null);
    }

    private PlayerRegistrationScript Window { get { return mHost.Window; } }

    private GameObject OnScreen { get { return mHost.PanelOnScreen(); } }

    // The last code the server sent, as the player reads it on the phone or in the mail.
    private string Code { get { return Regex.Matches(Log.ToString(), @"verification code is (\d+)").Last().Groups[1].Value; } }

    private void Do(params string[] lines)
    {
        foreach (string line in lines) {
            // Execute is false only for quit, which no test sends through here.
            Assert.True(mHost.Execute(line));
        }
    }

    // A mail is activated by its link, a number by the code sent to it.
    private void ServerAccount(string userID, string password)
    {
        GameNetworkingManager server = AutoSingletonManager<GameNetworkingManager>.Instance;
        // Registration logs a code; for a number, Code reads that last logged code at once to
        // activate it, and would throw if none were logged.
        server.RegisterPlayer(userID, response => { });
        if (!userID.Contains("@")) {
            server.SetActivationStatus(userID, Code, response => { });
        }
        if (password != null) {
            // Details make the account a registered one, which leads to the login form; without
            // them an activated account leads to the existing-user form.
            server.AddUserDetails(userID, password, "Player", UserGender.Male, string.Empty, response => { });
        }
    }

    private void ToNewUserForm()
    {
        Do("open", "type m_mailOrNumber " + Number, "click m_continueRegistration");
        Do("type m_verificationCode " + Code, "click m_verifyMobile");
    }

    private static void AssertAlert(Text alert, string message)
    {
        Assert.True(alert.gameObject.activeSelf);
        Assert.Equal(message, alert.text);
    }

    [Fact]
    public void Open_HidesTheMainMenu_AndShowsTheMainFormWithTheTagLine()
    {
        Do("open");
        Assert.False(mHost.MainMenu.activeSelf);
        Assert.Same(Window.m_registrationFormMain, OnScreen);
        Assert.Equal("Participate in the contest to win weekly prizes\nRegister Now!", Window.m_contextTagLineText.text);
        Assert.False(Window.m_invalidMailIDAlert.gameObject.activeSelf);
    }

    [Fact]
    public void NewNumber_IsSentACode_AndOnlyTheRightCodeLeadsToTheNewUserForm()
    {
        Do("open", "type m_mailOrNumber " + Number, "click m_continueRegistration");
        Assert.Same(Window.m_verificationFromPhone, OnScreen);
        Assert.Equal(Number, Window.m_numberText.text);
        Do("click m_editNumber");
        Assert.Same(Window.m_registrationFormMain, OnScreen);
        // The second continue sends a new code text.
        Do("click m_continueRegistration", "type m_verificationCode 12345", "click m_verifyMobile");
        AssertAlert(Window.m_incorrectCodeAlert, "Incorrect verification code!");
        Do("type m_verificationCode 1234");
        // Editing the code field hides the alert by the next frame.
        Assert.False(Window.m_incorrectCodeAlert.gameObject.activeSelf);
        Do("click m_resendVerifyCode");
        AssertAlert(Window.m_incorrectCodeAlert, "Verification Code resent");
        // Three texts, one for each continue and one for the resend; Code now reads the resent
        // one.
        Assert.Equal(3, Regex.Matches(Log.ToString(), "Text message to " + Number).Count);
        Do("type m_verificationCode " + Code, "click m_verifyMobile");
        Assert.Same(Window.m_registrationForNewUsers, OnScreen);
    }

    [Fact]
    public void NewUserForm_ChecksNameAndPasswords_ThenRegistersForTheContest()
    {
        ToNewUserForm();
        Do("type m_userNameNew Abcd", "click m_registerNewUser");
        // Checks run in order: a name of at least 5 characters, a password of at least 6, then
        // matching entries; each failure keeps the form open.
        AssertAlert(Window.m_invalidPasswodAlertNew, "Username should contain minimum of 5 characters!");
        Do("type m_userNameNew Abcde");
        Assert.False(Window.m_invalidPasswodAlertNew.gameObject.activeSelf);
        Do("type m_passwordNew 12345", "click m_registerNewUser");
        AssertAlert(Window.m_invalidPasswodAlertNew, "Password should contain minimum of 6 characters!");
        Do("type m_passwordNew 123456", "type m_reEnterPasswordNew 123465", "click m_registerNewUser");
        AssertAlert(Window.m_invalidPasswodAlertNew, "Passwords do not match!");
        Do("type m_reEnterPasswordNew 123456", "click m_registerNewUser");
        Assert.Same(Window.m_registrationSuccess, OnScreen);
        Assert.Equal("Congratulations Abcde!", Window.m_congratulate.text);
        // Success stores the number under contestregid in ObscuredPrefs and hands it to the
        // contest script.
        Assert.Equal(Number, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("contestregid"));
        Assert.Equal(Number, Window.m_contestScript.m_registeredId);
        Assert.Contains("1 = Registration Required Notification", Log.ToString());
        Do("click m_participate");
        // Participate closes the window: no panel of the canvas is at x 0.
        Assert.Null(OnScreen);
        Assert.True(mHost.MainMenu.activeSelf);
        Assert.False(Window.m_isRegWindowOpen);
    }

    [Fact]
    public void NewMail_IsSentTheActivationMail_AndCanBeEdited()
    {
        Do("open", "type m_mailOrNumber " + Mail, "click m_continueRegistration");
        Assert.Same(Window.m_verificationFromMail, OnScreen);
        Assert.Equal(Mail, Window.m_mailID.text);
        // A new mail gets an activation mail rather than a code to type.
        Assert.Contains("Mail to " + Mail, Log.ToString());
        Do("click m_editEmail");
        Assert.Same(Window.m_registrationFormMain, OnScreen);
    }

    [Fact]
    public void ActivatedMail_GoesToTheExistingUserForm_WhichChecksNameAndPasswords()
    {
        // The second continue submits a mail the server now knows, which leads to the
        // existing-user form instead of the mail panel.
        Do("open", "type m_mailOrNumber " + Mail, "click m_continueRegistration", "click m_editEmail", "click m_continueRegistration");
        Assert.Same(Window.m_registrationForOldUsers, OnScreen);
        Assert.Equal("Your mail ID " + Mail + " is already with us.\nPlease provide following details.", Window.m_bodyTextOld.text);
        Do("type m_userNameOld Abcd", "click m_registerExistingUser");
        AssertAlert(Window.m_invalidPasswodAlertOld, "Username should contain minimum of 5 characters!");
        Do("type m_userNameOld Abcde", "type m_passwordOld 12345", "click m_registerExistingUser");
        AssertAlert(Window.m_invalidPasswodAlertOld, "Password should contain minimum of 6 characters!");
        Do("type m_passwordOld 123456", "type m_reEnterPasswordOld 123465", "click m_registerExistingUser");
        AssertAlert(Window.m_invalidPasswodAlertOld, "Passwords do not match!");
        Do("type m_reEnterPasswordOld 123456", "click m_registerExistingUser");
        Assert.Same(Window.m_registrationSuccess, OnScreen);
        // The registered id is the mail, as the number was in the new-user flow.
        Assert.Equal(Mail, Window.m_contestScript.m_registeredId);
    }

    [Fact]
    public void ActivatedNumber_GoesToTheExistingUserForm()
    {
        ServerAccount(Number, null);
        Do("open", "type m_mailOrNumber " + Number, "click m_continueRegistration");
        Assert.Same(Window.m_registrationForOldUsers, OnScreen);
        // A number gets the same form with wording for a mobile number.
        Assert.StartsWith("Your mobile number " + Number, Window.m_bodyTextOld.text);
    }

    [Fact]
    public void RegisteredNumber_LogsInWithTheRightPasswordOnly()
    {
        ServerAccount(Number, "secret1");
        Do("open", "type m_mailOrNumber " + Number, "click m_continueRegistration");
        Assert.Same(Window.m_loginForm, OnScreen);
        // An empty password gets the same alert as a wrong one.
        Do("click m_login");
        AssertAlert(Window.m_incorrectPasswordAlert, "Incorrect password!");
        Do("type m_passwordInput secret2");
        Assert.False(Window.m_incorrectPasswordAlert.gameObject.activeSelf);
        Do("click m_login");
        AssertAlert(Window.m_incorrectPasswordAlert, "Incorrect password!");
        Do("type m_passwordInput secret1", "click m_login");
        Assert.Null(OnScreen);
        // A right password closes the window and sets the contest id as registration does.
        Assert.Equal(Number, Window.m_contestScript.m_registeredId);
    }

    [Fact]
    public void ForgotPassword_ChecksCodeAndPasswords_ThenResetsIt()
    {
        ServerAccount(Mail, "secret1");
        Do("open", "type m_mailOrNumber " + Mail, "click m_continueRegistration", "click m_forgotPasswordButton");
        Assert.Same(Window.m_forgotPassword, OnScreen);
        // Opening the forgot-password form sends a recovery code at once.
        Assert.Equal("Please check your mail, we have sent a recovery code to " + Mail, Window.m_bodyText.text);
        Do("click m_resendVC");
        AssertAlert(Window.m_incorrectPasswodAlert, "Verification Code resent");
        // Two mails: the one sent on opening and the resent one.
        Assert.Equal(2, Regex.Matches(Log.ToString(), "Mail to " + Mail + ": your verification code").Count);
        // The code is checked last: with a wrong code the password rules still fail first, and
        // only valid, matching passwords reach the code check.
        Do("type m_forgot_vcInput 12345", "type m_forgot_passwordInput 12345", "click m_confirm");
        AssertAlert(Window.m_incorrectPasswodAlert, "Password should contain minimum of 6 characters!");
        Do("type m_forgot_passwordInput secret2", "type m_forgot_repasswordInput secret3", "click m_confirm");
        AssertAlert(Window.m_incorrectPasswodAlert, "Passwords do not match!");
        Do("type m_forgot_repasswordInput secret2", "click m_confirm");
        AssertAlert(Window.m_incorrectPasswodAlert, "Incorrect Verification Code!");
        Assert.Same(Window.m_forgotPassword, OnScreen);
        // The right code resets the password and closes the window, registering the mail.
        Do("type m_forgot_vcInput " + Code, "click m_confirm");
        Assert.Null(OnScreen);
        Assert.Equal(Mail, Window.m_contestScript.m_registeredId);
        // The mail is still in m_mailOrNumber, so continuing reaches the login form, where the new
        // password works.
        Do("open", "click m_continueRegistration", "type m_passwordInput secret2", "click m_login");
        Assert.Null(OnScreen);
    }

    [Fact]
    public void MainForm_OpensTheLinks_AndSaysWhatIsWrong()
    {
        // Application.OpenURL logs its address here, so the links show in the log.
        Do("open", "click m_termsConditions_main", "click m_privacyPolicy_main");
        Assert.Contains("/tac/", Log.ToString());
        Assert.Contains("/privacypolicy", Log.ToString());
        // A number needs exactly 10 digits, so 9 and 11 fail, and player@mail fails as a mail.
        foreach (string wrong in new[] { "987654321", "98765432101", "player@mail" }) {
            Do("type m_mailOrNumber " + wrong, "click m_continueRegistration");
            AssertAlert(Window.m_invalidMailIDAlert, "Please enter a valid number or Email ID!");
        }
        Do("type m_mailOrNumber " + Number);
        // Typing a valid entry hides the alert.
        Assert.False(Window.m_invalidMailIDAlert.gameObject.activeSelf);
        // Without network a valid number or mail gets the connection message, and the main form
        // stays.
        Application.internetReachability = NetworkReachability.NotReachable;
        foreach (string userID in new[] { Number, Mail }) {
            Do("type m_mailOrNumber " + userID, "click m_continueRegistration");
            AssertAlert(Window.m_invalidMailIDAlert, "Unable to connect. Please check your Network and try again later.");
            Assert.Same(Window.m_registrationFormMain, OnScreen);
        }
    }
}
