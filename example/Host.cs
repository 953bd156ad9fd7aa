/*
 * Drives the registration window and AdManager from one-line commands. The constructor builds a
 * canvas holding PlayerRegistrationScript, fills its empty fields with placed objects, sends
 * Start, hooks both ad status events and runs AdManager's Init. Execute applies one command, runs
 * one frame of Update on every object and prints the panel on screen. A panel counts as shown only
 * while its x position is 0, and PanelOnScreen and Screen read the window by that rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Unity host's part: builds the registration window as the scene would, starts it and
/// AdManager, and runs one frame for each command.
/// </summary>
public class Host
{
    // The panel that holds the fields under each header of PlayerRegistrationScript.
    private static readonly Dictionary<string, string> sPanels = new Dictionary<string, string> {
        { "Registration_Main_Screen:", "m_registrationFormMain" },
        { "Verification_Mobile:", "m_verificationFromPhone" },
        { "Verification_Email:", "m_verificationFromMail" },
        { "Registraion_NewUser:", "m_registrationForNewUsers" },
        { "Registration_Success:", "m_registrationSuccess" },
        { "Registraion_ExistingUser:", "m_registrationForOldUsers" },
        { "Login:", "m_loginForm" },
        { "ForgotPassword:", "m_forgotPassword" },
    };

    public readonly PlayerRegistrationScript Window;
    public readonly GameObject MainMenu;
    private readonly TextWriter mOutput;
    /// <summary>
    /// Last status printed for each video kind; null at first, so the first status reported is
    /// always printed.
    /// </summary>
    private AdAvialalityStatus? mRewardedStatus;
    private AdAvialalityStatus? mRevivalStatus;

    public Host(TextWriter output)
    {
        mOutput = output;
        MainMenu = new GameObject("MainMenu") { tag = "menuObj" };
        MainMenu.AddComponent<menuScript>();
        GameObject canvas = new GameObject("RegistrationCanvas");
        Window = canvas.AddComponent<PlayerRegistrationScript>();
        // Set before the field loop, so this field is not null there and is kept as it is.
        Window.m_registrationCanvas = canvas;
        Window.m_contestScript = new GameObject("ContestScreen").AddComponent<contestScript>();
        Transform panel = null;
        // A header field switches panel to the GameObject named for that header, so that field
        // must already be filled when its header is reached; component fields after it are then
        // created under that panel.
        foreach (FieldInfo field in typeof(PlayerRegistrationScript).GetFields()) {
            HeaderAttribute header = field.GetCustomAttribute<HeaderAttribute>();
            if (header != null) {
                // sPanels maps each header text, spelling as written on the field, to its panel
                // field; an unlisted header throws KeyNotFoundException.
                panel = ((GameObject)typeof(PlayerRegistrationScript).GetField(sPanels[header.header]).GetValue(Window)).transform;
            }
            // Empty GameObject fields, the panels among them, go under the canvas at x 4825, so
            // they start off screen.
            if (field.FieldType == typeof(GameObject) && field.GetValue(Window) == null) {
                field.SetValue(Window, Place(field.Name, canvas.transform, 4825.0f));
            } else if (panel != null && typeof(Component).IsAssignableFrom(field.FieldType)) {
                // Components such as InputField, Button and Text take their field's name, which is
                // how Find and Screen locate them, and sit at x 0 inside their panel.
                field.SetValue(Window, Place(field.Name, panel, 0).AddComponent(field.FieldType));
            }
        }
        // Start runs once every field is filled; Awake already ran inside AddComponent, before any
        // were.
        Window.gameObject.SendMessage("Start");
        AdManager.OnRewardedVideoStatusChanged += (status, left) => Report("rewarded", status, left, ref mRewardedStatus);
        AdManager.OnRevivalVideoStatusChanged += (status, left) => Report("revival", status, left, ref mRevivalStatus);
        AutoSingletonManager<AdManager>.Instance.Init();
        mOutput.WriteLine(Screen());
    }

    private static GameObject Place(string name, Transform parent, float x)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, 0, 0);
        return gameObject;
    }

    /// <summary>Runs one command, then one frame, and prints the screen; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        // At most three parts, so typed text keeps its spaces: "type m_userNameNew Ab cd" puts "Ab
        // cd" in the field.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        AdManager ads = AutoSingletonManager<AdManager>.Instance;
        GameLocations location = GameLocations.eCoinStore;
        int level = 0;
        if (command == "quit") {
            SendToAll("OnApplicationQuit");
            return false;
        } else if (command == "open") {
            Window.HandelRegistrationEvent();
        } else if (command == "type" && words.Length > 1 && Find<InputField>(words[1]) != null) {
            Find<InputField>(words[1]).text = words.Length > 2 ? words[2] : "";
        } else if (command == "click" && words.Length > 1 && Find<Button>(words[1]) != null) {
            Find<Button>(words[1]).onClick.Invoke();
        } else if (command == "video" && words.Length > 1 && Enum.TryParse(words[1], out location)) {
            // The reward is asked for only after a played video, and that call is what records the
            // view toward the day's caps.
            ads.ShowVideoAdForLocation(rewarded => {
                RewardInfo reward = rewarded ? ads.getRewardInfoForLocation(location) : null;
                mOutput.WriteLine(reward == null ? "no video to show" : "reward: " + reward.mRewardAmount + " " + reward.mRewardType);
            });
        } else if (command == "interstitial" && words.Length > 2 && Enum.TryParse(words[1], out location) && int.TryParse(words[2], out level)) {
            ads.displayInterstetialAdAtLocation(location, level, shown => mOutput.WriteLine("interstitial " + (shown ? "shown" : "not shown")));
            // The interstitial turn at the location is recorded whether or not one was shown.
            ads.UpdateInterstitialAdUser(location);
        } else {
            mOutput.WriteLine("commands: open | type FIELD TEXT | click FIELD | video LOCATION | interstitial LOCATION LEVEL | quit");
        }
        Frame();
        mOutput.WriteLine(Screen());
        return true;
    }

    /// <summary>One frame: Update sent to every object.</summary>
    public static void Frame()
    {
        SendToAll("Update");
    }

    private static void SendToAll(string methodName)
    {
        foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
            gameObject.SendMessage(methodName);
        }
    }

    /// <summary>The panel of the window that is on screen, or null while the window is closed.</summary>
    public GameObject PanelOnScreen()
    {
        // Only direct children of the canvas count, and x must be exactly 0; at any other x a
        // panel is hidden.
        Transform panel = UnityEngine.Object.FindObjectsOfType<Transform>()
            .FirstOrDefault(t => t.parent == Window.m_registrationCanvas.transform && t.localPosition.x == 0);
        return panel == null ? null : panel.gameObject;
    }

    /// <summary>The panel on screen and the texts shown on it.</summary>
    public string Screen()
    {
        GameObject panel = PanelOnScreen();
        if (panel == null) {
            return "[window closed]";
        }
        // Active, non-empty Text components directly under the panel, with newlines made spaces: a
        // tag line "prizes\nRegister Now!" prints as "prizes Register Now!".
        IEnumerable<string> texts = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.transform.parent == panel.transform && t.gameObject.activeSelf && t.text.Length > 0)
            .Select(t => "  " + t.name + ": " + t.text.Replace("\n", " "));
        return string.Join(Environment.NewLine, texts.Prepend("[" + panel.name + "]"));
    }

    private T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
    }

    private void Report(string kind, AdAvialalityStatus status, TimeSpan left, ref AdAvialalityStatus? last)
    {
        // Repeats of the last status are dropped, so a status printed once is not printed again
        // until it changes.
        if (status == last) {
            return;
        }
        last = status;
        // Only a wait shows the time left, as minutes and seconds: 1 minute 55 seconds prints
        // "01:55 left".
        mOutput.WriteLine(kind + " video: " + status + (status == AdAvialalityStatus.eWaitTillInterval ? ", " + left.ToString(@"mm\:ss") + " left" : ""));
    }
}
