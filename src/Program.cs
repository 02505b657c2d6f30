/*
 * Runs the game's components without an editor. Boot registers three scenes that are built in
 * code, loads the first one and runs frames until the active scene leaves build index 0. Main then
 * passes each console line to Step until Step returns false. Step turns the first word of a line
 * into a hosting, lobby, network, scene or input event, then moves the engine forward one frame,
 * or by the given seconds for wait. The scene builders create bare GameObjects and fill in
 * component fields through Add, and Bootstrap stores the loading panel that Show and the tests
 * read later.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Steamworks;
using Steamworks.Data;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Console = System.Console;

// The start: builds the scenes in code, runs frames and turns typed lines into input, Steam and network events.
public static class Program
{
    /// <summary>
    /// These two colours are given to ChatManager. Show and the tests tell a system line from a
    /// player line only by comparing a message's colour with SystemColour, so the two colours must
    /// stay different.
    /// </summary>
    public static readonly Color32 SystemColour = new(255, 200, 0, 255), PlayerColour = new(255, 255, 255, 255);
    /// <summary>
    /// Bootstrap sets this, so Boot must run before Show or any test reads it.
    /// </summary>
    public static GameObject panel;

    public static void Main()
    {
        Boot();
        // ReadLine returns null at the end of input, and that is treated as quit, so the loop
        // always ends.
        while (Step(Console.ReadLine() ?? "quit"))
        {
        }
    }

    public static void Boot()
    {
        // Reset runs first so that a second Boot, such as the one each test runs, starts with no
        // objects, scenes or held input left over.
        Engine.Reset();
        // The order of registration sets the build indices: Bootstrap is 0, MainMenu is 1 and
        // GamePlay is 2. The tests load 0 and 2 by number.
        SceneManager.AddToBuild("Bootstrap", Bootstrap);
        SceneManager.AddToBuild("MainMenu", MainMenu);
        SceneManager.AddToBuild("GamePlay", GamePlay);
        // This call only marks the load as pending. The scene is built at the end of the first
        // frame below, and its behaviours get Start on the next frame.
        SceneManager.LoadScene(0);
        // Waits for the boot scene to move on, a second at most.
        do
        {
            // With the fixed 0.02 second step, the one-second cap is about fifty frames.
            Engine.Frame();
        }
        while (SceneManager.GetActiveScene().buildIndex == 0 && Time.time < 1);
    }

    // Acts on one typed line, then runs at least one frame; false once the application has quit.
    public static bool Step(string line)
    {
        // Two spaces are appended so that Split always returns three words, and say and move can
        // read words[1] and words[2] on a short line. For example, "move 1" splits into "move",
        // "1" and " ".
        string[] words = (line + "  ").Split(' ', 3);
        // This is everything after the first word, trimmed, so names and text can contain spaces.
        // For example, "type hello world" gives "hello world".
        string rest = line.Substring(words[0].Length).Trim();
        // The lobby is read before the switch, so a lobby made by host is first seen on the next
        // line.
        Lobby? lobby = LobbySaver.instance.CurrentLobby;
        int frames = 1;
        switch (words[0])
        {
            case "host":
                NetworkManager.Singleton.StartHost();
                // Result blocks until the task finishes. A failed create yields null, which leaves
                // the lobby lines answering "host first".
                LobbySaver.instance.CurrentLobby = SteamMatchmaking.CreateLobbyAsync(4).Result;
                break;
            // This guard must come before the join, leave and say cases, because a switch takes
            // the first case that matches. Below it, lobby.Value is known to have a value.
            case "join" or "leave" or "say" when lobby == null:
                Console.WriteLine("No lobby: host first.");
                break;
            case "join":
                SteamMatchmaking.MemberJoins(lobby.Value, rest);
                break;
            case "leave":
                SteamMatchmaking.MemberLeaves(lobby.Value, rest);
                break;
            case "say":
                // The speaker is the second word and the text is the rest of the line, with the
                // appended padding trimmed from its end.
                SteamMatchmaking.MemberSays(lobby.Value, words[1], words[2].TrimEnd());
                break;
            case "invite":
                SteamMatchmaking.FriendInvites(rest);
                break;
            case "request":
                SteamFriends.RequestJoin();
                break;
            case "connect":
                // Each connect adds one network client whose id is the number of clients so far,
                // so the first connect after host becomes client 1.
                NetworkManager.Singleton.ConnectClient();
                break;
            case "play":
                // The load goes through the network scene manager so that every connected client
                // loads GamePlay. It does nothing before host, because only the server may load.
                NetworkManager.Singleton.SceneManager.LoadScene("GamePlay", LoadSceneMode.Single);
                break;
            case "enter":
                // GetKeyDown sees the press only during the one frame this line runs, because
                // Input.EndFrame clears it.
                Input.Press(KeyCode.Return);
                break;
            case "type":
                // Text goes only into the input field that the EventSystem has selected, so with
                // nothing selected the line has no effect.
                if (EventSystem.current?.currentSelectedGameObject?.GetComponent<TMP_InputField>() is TMP_InputField input)
                {
                    input.text += rest;
                }
                break;
            case "move":
                // Axes stay held across later lines until the next move. A word that does not
                // parse counts as 0, so a bare "move" releases both axes.
                Input.Hold("Horizontal", Number(words[1]));
                Input.Hold("Vertical", Number(words[2]));
                break;
            case "shoot":
                // Button 1 is the right mouse button. Like a key press, the click lasts one frame.
                Input.Click(1);
                break;
            case "wait":
                // Seconds are turned into frames at the fixed 0.02 second step and truncated. For
                // example, "wait 1" gives 50 frames, while "wait 0.01" gives 0, which the loop
                // below raises to 1.
                frames = (int)(Number(rest) / Time.deltaTime);
                break;
            case "menu":
                // The first matching button found is used. If the scene has none, the line is
                // ignored.
                Object.FindObjectsOfType<BacktoMainMenu>().FirstOrDefault()?.LoadMainMenu();
                break;
            case "back":
                Object.FindObjectsOfType<BackToPreviousScene>().FirstOrDefault()?.pressed();
                break;
            // show only runs its frame here; the report is printed after that frame.
            case "show":
                break;
            case "quit":
                // Quit only sends OnApplicationQuit to the behaviours. Returning false is what
                // ends Main's loop, and no frame runs for this line.
                Application.Quit();
                return false;
            default:
                Console.WriteLine("Lines: host, join NAME, leave NAME, say NAME TEXT, invite NAME, request, connect, enter, type TEXT, move H V, shoot, wait SECONDS, play, menu, back, show, quit");
                break;
        }
        // Max keeps at least one frame, even for a wait of zero or a negative wait.
        for (int i = 0; i < System.Math.Max(frames, 1); i++)
        {
            Engine.Frame();
        }
        // The report is printed after the frames, so it shows their effects.
        if (line == "show")
        {
            Show();
        }
        return true;
    }

    static void Show()
    {
        // The report lists the scene name first, then chat lines, input fields, scrollbars, lobby
        // figure positions, the panel with its visible sliders, players and bullets. Inactive
        // objects are included. Each player's camera priority is read from its first child, which
        // PlayerPrefab makes the FreeLook camera.
        Console.WriteLine(string.Join("\n", Find<TextMeshProUGUI>().Select(m => $"chat {(m.color.Equals(SystemColour) ? "system" : "player")}: {m.text}")
            .Concat(Find<TMP_InputField>().Select(f => $"input field {(f.gameObject.activeSelf ? "open" : "closed")}: \"{f.text}\""))
            .Concat(Find<Scrollbar>().Select(s => $"scrollbar {s.value}"))
            .Append("lobby figures at " + string.Join(" ", Find<PlayerLobbyControl>().Select(f => f.transform.position)))
            .Append($"loading panel {(panel.activeSelf ? "shown" : "hidden")}, sliders {string.Join(" ", Find<Slider>().Where(s => s.gameObject.activeSelf).Select(s => s.value))}")
            .Concat(Find<PlayerScript>().Select(p => $"player of client {p.GetComponent<NetworkObject>().OwnerClientId} at {p.transform.position} facing {p.transform.eulerAngles.y:F0} camera {p.transform.GetChild(0).GetComponent<CinemachineFreeLook>().Priority}"))
            .Concat(Find<BulletScript>().Select(b => $"bullet at {b.transform.position} velocity {b.GetComponent<Rigidbody>().velocity}"))
            .Prepend("scene " + SceneManager.GetActiveScene().name)));
    }

    /// <summary>
    /// The invariant culture makes "0.5" mean one half whatever the machine's locale. Anything that
    /// does not parse gives 0.
    /// </summary>
    static float Number(string text) => float.TryParse(text, CultureInfo.InvariantCulture, out float number) ? number : 0;

    /// <summary>
    /// Passing true includes inactive objects, such as a closed input field or a hidden slider.
    /// </summary>
    public static T[] Find<T>() => Object.FindObjectsOfType<T>(true);

    /// <summary>
    /// Builds the boot scene: the NetworkManager with its transport, the LobbySaver, and a
    /// networked SceneLoaderManager that is given a hidden loading panel, four sliders and the
    /// player prefab.
    /// </summary>
    static void Bootstrap()
    {
        var network = new GameObject("NetworkManager");
        network.AddComponent<NetworkManager>();
        network.AddComponent<UnityTransport>();
        new GameObject("LobbySaver").AddComponent<LobbySaver>();
        var loader = new GameObject("SceneLoaderManager");
        loader.AddComponent<NetworkObject>();
        panel = Child("LoadingPanel", loader);
        panel.SetActive(false);
        // There are four sliders, one for each of the four lobby members that host asks
        // CreateLobbyAsync for.
        Slider[] sliders = Enumerable.Range(0, 4).Select(i => Child("Slider", loader).AddComponent<Slider>()).ToArray();
        Add<SceneLoaderManager>(loader, ("playersSliders", sliders), ("LoadingPanel", panel), ("playerReference", PlayerPrefab()));
    }

    static void MainMenu()
    {
        new GameObject("Main Camera").tag = "MainCamera";
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Scrollbar scroll = new GameObject("Scrollbar").AddComponent<Scrollbar>();
        var messages = new GameObject("Messages");
        TMP_InputField field = new GameObject("InputField").AddComponent<TMP_InputField>();
        // Passing true makes the message template a prefab, kept out of the scene, so Find and the
        // chat count see only its copies.
        var message = new GameObject("Message", true);
        message.AddComponent<TextMeshProUGUI>();
        Add<ChatMessageScript>(message, ("ChatScroll", scroll));
        Add<ChatManager>(new GameObject("Chat"), ("Scrollbar", scroll), ("_messagesContainer", messages), ("_messageInputField", field), ("_systemTextcolor", SystemColour), ("_playerTextcolor", PlayerColour), ("_messagePrefab", message));
        var figure = new GameObject("LobbyFigure", true);
        figure.AddComponent<PlayerLobbyControl>();
        var figures = new GameObject("LobbyFigures");
        // Four spawn points two units apart on x, at 0, 2, 4 and 6. The tests expect the first
        // figures at 0 and 2.
        Transform[] positions = Enumerable.Range(0, 4).Select(i => new GameObject("Position") { transform = { position = new(2 * i, 0, 0) } }.transform).ToArray();
        Add<LobbyPlayersSpawners>(new GameObject("LobbyPlayersSpawners"), ("playerPrefab", figure), ("PlayersObjects", figures), ("PlayersPositions", positions));
    }

    /// <summary>
    /// The gameplay scene builds only a camera and the two buttons that leave it.
    /// </summary>
    static void GamePlay()
    {
        new GameObject("Main Camera").tag = "MainCamera";
        new GameObject("MenuButton").AddComponent<BacktoMainMenu>();
        new GameObject("BackButton").AddComponent<BackToPreviousScene>();
    }

    /// <summary>
    /// Builds a prefab that sits outside every scene: a networked player with a
    /// CharacterController, a FreeLook camera as its first child, a bullet spawner holding a
    /// networked bullet prefab, and a spawn logger.
    /// </summary>
    static GameObject PlayerPrefab()
    {
        var player = new GameObject("Player", true);
        player.AddComponent<NetworkObject>();
        player.AddComponent<CharacterController>();
        // Child's object starts out as a root, but setting its parent removes it from the roots,
        // so the camera stays out of the scene along with the prefab.
        Add<PlayerScript>(player, ("myCamera", Child("FreeLook", player).AddComponent<CinemachineFreeLook>()));
        var bullet = new GameObject("Bullet", true);
        bullet.AddComponent<NetworkObject>();
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<BulletScript>();
        Add<BulletsSpawner>(player, ("BullerPrefab", bullet));
        player.AddComponent<NetworkSpawnLogger>();
        return player;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        // Setting the parent also removes the new object from the root list.
        child.transform.parent = parent.transform;
        return child;
    }

    // Adds a component with what the scene file would hold: the values of its serialized fields.
    static T Add<T>(GameObject gameObject, params (string name, object value)[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        foreach (var (name, value) in fields)
        {
            // Both public and private instance fields declared on T are found. For a name T does
            // not declare, GetField returns null and SetValue then throws, so a misspelt name
            // fails while the scene is being built.
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        }
        return component;
    }
}
