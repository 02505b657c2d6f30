// Stand-in for Facepunch.Steamworks' Lobby (Steamworks.Data), kept in this process.
using System;
using System.Collections.Generic;

namespace Steamworks.Data;

public struct Lobby
{
    internal readonly List<Friend> members;

    internal Lobby(params Friend[] members) => this.members = new(members);

    public int MemberCount => members.Count;

    // Every member gets the line, the local user too.
    public void SendChatString(string message) => SteamMatchmaking.MemberSays(this, SteamMatchmaking.Me.Name, message);

    public void Leave()
    {
        members.Remove(SteamMatchmaking.Me);
        Console.WriteLine(SteamMatchmaking.Me.Name + " left the lobby");
    }
}
