/*
 * Value struct pairing a friend's FbUserInfo with opponent and player Characters.
 */
using System.Security.Cryptography;
using UnityEngine;

public struct FriendMatchDetails
{
	public FbUserInfo friendData;
	public Character opponent;
	public Character player;
};
