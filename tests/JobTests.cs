/*
 * Checks each job end to end. Every test starts from a fresh boot, sends Program.Step the lines a
 * user would type, and then asserts on the objects the engine holds. The helpers read the active
 * scene, the chat sorted into system and player lines by colour, the lobby figures' x positions,
 * the loading panel and the players' transforms, all found with inactive objects included. Landed
 * hosts a game, starts play and waits ten seconds for the single player to reach the ground, and
 * the walking, shooting and bullet tests build on it.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The jobs of ../shared/jobs.md, each from a fresh boot through the start's scenes and lines.
public class JobTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test starts from its own Boot, already
    /// in MainMenu.
    /// </summary>
    public JobTests() => Program.Boot();

    /// <summary>
    /// Step's result is ignored, so lines placed after quit would still run.
    /// </summary>
    static void Run(params string[] lines) => Array.ForEach(lines, line => Program.Step(line));
    static T[] Find<T>() => Program.Find<T>();
    static string Scene() => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Lines are labelled only by colour, the same check Show uses, and they come in the order Find
    /// returns objects.
    /// </summary>
    static string[] Chat() => Find<TextMeshProUGUI>().Select(t => (t.color.Equals(Program.SystemColour) ? "system: " : "player: ") + t.text).ToArray();
    static TMP_InputField Field() => Find<TMP_InputField>().Single();
    static float[] Figures() => Find<PlayerLobbyControl>().Select(f => f.transform.position.x).ToArray();
    static bool PanelShown() => Program.panel.activeSelf;
    static Transform[] Players() => Find<PlayerScript>().Select(p => p.transform).ToArray();

    static Transform Landed()
    {
        // Ten seconds is 500 frames. The check that y is 0 makes sure the later steps do not start
        // while the player is still falling.
        Run("host", "play", "wait 10");
        Assert.Equal(0, Players().Single().position.y);
        return Players().Single();
    }

    [Fact]
    public void BootMovesOnToTheMainMenu() => Assert.Equal("MainMenu", Scene());

    [Fact]
    public void TheFirstLobbySaverIsKeptAndLeavesOnQuit()
    {
        Run("host");
        LobbySaver first = LobbySaver.instance;
        // Loading build index 0 again rebuilds Bootstrap and adds another LobbySaver, so Single
        // passes only if exactly one LobbySaver remains, the one held before.
        SceneManager.LoadScene(0);
        Run("wait 0.1");
        Assert.Same(first, Find<LobbySaver>().Single());
        Run("quit");
        // A member count of zero after quit shows that quitting left the lobby.
        Assert.Equal(0, first.CurrentLobby.Value.MemberCount);
    }

    [Fact]
    public void LobbyEventsPostLines()
    {
        Run("host", "join alice", "say alice hi", "invite bob", "request", "leave alice");
        // The expected lines keep the chat's exact spacing, including the trailing and leading
        // spaces.
        Assert.Equal(new[] { "system: Lobby has been created", "system: You joined the lobby", "system: alice joined the lobby", "player: alice: hi", "system: bob invited you to their lobby  ", "system:  You are trying to connect to a lobby.", "system: alice Left the lobby" }, Chat());
    }

    [Fact]
    public void ReturnOpensTheFieldThenSends()
    {
        Run("host", "enter");
        // The first enter selects the input field.
        Assert.Same(Field().gameObject, EventSystem.current.currentSelectedGameObject);
        Run("type hello", "enter");
        Assert.Equal($"player: {Environment.UserName}: hello", Chat().Last());
        Assert.Equal("", Field().text);
    }

    [Fact]
    public void ChatPostsNothingOnAFailedCreateAnEmptyLineOrNoLobby()
    {
        // A create with room for no members fails. Nothing may be posted for it, and the lines
        // that follow, typed with no lobby, must leave the field empty.
        SteamMatchmaking.CreateLobbyAsync(0);
        Run("enter", "type hello", "enter");
        Assert.Equal("", Field().text);
        // After host, one enter opens the field and a second enter on empty text closes it.
        // Nothing is posted, the selection is cleared, and only host's two system lines remain.
        Run("host", "enter", "enter");
        Assert.False(Field().gameObject.activeSelf);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Assert.Equal(2, Chat().Length);
    }

    [Fact]
    public void ANewMessageScrollsToTheBottom()
    {
        // The scrollbar is set to the top first, so the check sees the new messages move it to 0.
        Find<Scrollbar>().Single().value = 1;
        Run("host");
        Assert.Equal(0, Find<Scrollbar>().Single().value);
    }

    [Fact]
    public void OneFigurePerMember()
    {
        Run("host", "join alice");
        Assert.Equal(new[] { 0f, 2f }, Figures());
        Run("leave alice");
        Assert.Equal(new[] { 0f }, Figures());
    }

    [Fact]
    public void TheLoadingScreenFillsThenHides()
    {
        Run("host", "join alice", "connect", "play");
        Assert.True(PanelShown());
        // There are two network clients, the host and the one from connect, so two sliders are
        // full. The other two read as 0 whether they are hidden or empty; joining alice adds a
        // lobby member but no network client.
        Assert.Equal(new[] { 1f, 1f, 0, 0 }, Find<Slider>().Select(s => s.gameObject.activeSelf ? s.value : 0));
        // One second is 50 frames.
        Run("wait 1");
        Assert.False(PanelShown());
    }

    [Fact]
    public void APlayerPerClientInGamePlay()
    {
        Run("host", "connect", "play");
        // Skip(1) passes over the first NetworkObject found, which leaves one player for each
        // client, owned by 0 and 1.
        Assert.Equal(new ulong[] { 0, 1 }, Find<NetworkObject>().Skip(1).Select(o => o.OwnerClientId));
        Assert.Equal("(100.00, 100.00, 100.00)", Players()[1].position.ToString());
    }

    [Fact]
    public void ALateJoinerGetsItsPlayer()
    {
        Run("host", "connect");
        Assert.Empty(Players());
        // Connecting during GamePlay adds client 2, whose player then appears as the third one
        // found.
        Run("play", "connect");
        Assert.Equal(2ul, Players()[2].GetComponent<NetworkObject>().OwnerClientId);
    }

    [Fact]
    public void TheOwnedPlayerLandsThenWalks()
    {
        var log = new StringWriter();
        // Console output is captured so the logged line can be checked.
        Console.SetOut(log);
        Transform player = Landed();
        Assert.Contains("Me in network", log.ToString());
        Assert.Equal(100, player.GetChild(0).GetComponent<CinemachineFreeLook>().Priority);
        Run("move 1 0", "wait 1");
        // Holding +x for one second must carry the player 5 to 6.2 units from x 100 and turn it to
        // face about 90 degrees.
        Assert.InRange(player.position.x, 105, 106.2);
        Assert.InRange(player.eulerAngles.y, 89, 91);
    }

    [Fact]
    public void PlayersIgnoreInputTheyDoNotOwnOrInTheAir()
    {
        // Half a second is too short for the host's player to land, so it stays at x 100 even
        // though it owns the input. The second player's x and z do not change either.
        Run("host", "play", "connect", "move 1 0", "wait 0.5");
        Assert.Equal(100, Players()[0].position.x);
        Assert.Equal("(100.00, 10.00, 100.00)", Players()[1].position.ToString());
    }

    [Fact]
    public void TheRightButtonFiresAlongTheFacing()
    {
        Transform player = Landed();
        // Movement is released before the shot, so the bullet starts where the player stands and
        // its velocity equals the player's forward vector.
        Run("move 1 0", "wait 1", "move 0 0", "shoot");
        Rigidbody bullet = Find<Rigidbody>().Single();
        Assert.Equal(player.position.ToString(), bullet.transform.position.ToString());
        Assert.Equal(player.forward.ToString(), bullet.velocity.ToString());
    }

    [Fact]
    public void ABulletExpiresAfterFiveSeconds()
    {
        Landed();
        // At 4.5 seconds the bullet is still there, and one more second takes it past five
        // seconds.
        Run("shoot", "wait 4.5");
        Assert.Single(Find<BulletScript>());
        Run("wait 1");
        Assert.Empty(Find<BulletScript>());
    }

    [Fact]
    public void BackToTheMenuForEveryClient()
    {
        // GamePlay is loaded directly without hosting, and menu must still return to MainMenu.
        SceneManager.LoadScene(2);
        Run("wait 0.1", "menu");
        Assert.Equal("MainMenu", Scene());
        Run("host", "join alice", "play", "wait 1", "menu");
        Assert.Equal("MainMenu", Scene());
        // After the hosted return, the loading panel is showing and both members' figures are
        // rebuilt at x 0 and 2.
        Assert.True(PanelShown());
        Assert.Equal(new[] { 0f, 2f }, Figures());
    }

    [Fact]
    public void BackLoadsThePreviousScene()
    {
        SceneManager.LoadScene(2);
        Run("wait 0.1");
        Assert.Equal("GamePlay", Scene());
        Run("back");
        Assert.Equal("MainMenu", Scene());
    }
}
