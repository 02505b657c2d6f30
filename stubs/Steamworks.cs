// Stand-in for Facepunch.Steamworks (Steamworks): lobbies kept in this process, and what other users do.
using System;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks;

public enum Result
{
    OK,
    Fail
}

public struct SteamId
{
}

public struct Friend
{
    public string Name;
}

public static class SteamMatchmaking
{
    internal static readonly Friend Me = new() { Name = Environment.UserName };
    public static event Action<Result, Lobby> OnLobbyCreated;
    public static event Action<Lobby> OnLobbyEntered;
    public static event Action<Lobby, Friend> OnLobbyMemberJoined, OnLobbyMemberLeave;
    public static event Action<Friend, Lobby> OnLobbyInvite;
    public static event Action<Lobby, Friend, string> OnChatMessage;

    public static Task<Lobby?> CreateLobbyAsync(int maxMembers)
    {
        if (maxMembers < 1)
        {
            OnLobbyCreated?.Invoke(Result.Fail, default);
            return Task.FromResult<Lobby?>(null);
        }
        var lobby = new Lobby(Me);
        OnLobbyCreated?.Invoke(Result.OK, lobby);
        OnLobbyEntered?.Invoke(lobby);
        return Task.FromResult<Lobby?>(lobby);
    }

    // Stand-in only: another Steam user joins, leaves, or sends a chat line.
    public static void MemberJoins(Lobby lobby, string name)
    {
        lobby.members.Add(new() { Name = name });
        OnLobbyMemberJoined?.Invoke(lobby, new() { Name = name });
    }

    public static void MemberLeaves(Lobby lobby, string name)
    {
        if (lobby.members.Remove(new() { Name = name }))
        {
            OnLobbyMemberLeave?.Invoke(lobby, new() { Name = name });
        }
    }

    public static void MemberSays(Lobby lobby, string name, string text) => OnChatMessage?.Invoke(lobby, new() { Name = name }, text);

    // Stand-in only: a friend invites you to their lobby.
    public static void FriendInvites(string name) => OnLobbyInvite?.Invoke(new() { Name = name }, new Lobby(new Friend { Name = name }));
}

public static class SteamFriends
{
    public static event Action<Lobby, SteamId> OnGameLobbyJoinRequested;

    // Stand-in only: Steam asks to join a lobby.
    public static void RequestJoin() => OnGameLobbyJoinRequested?.Invoke(new Lobby([]), default);
}
