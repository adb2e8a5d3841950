/*
 * Keeps a user's name, password and affiliate id and whether both name and password are set, and
 * saves the three strings to PlayerPrefs under fixed keys.
 */
using System;
using UnityEngine;

public class AuthUser
{
    private const string usernameKey = "AUTH_USERNAME";
    private const string passwordKey = "AUTH_PASSWORD";
    private const string affiliateidKey = "AUTH_AFFILIATEID";

    public string username;
    public string password;
    public string affiliateid;
    public bool authenticated;

    public void MakeEmptyUser()
    {
        username = "";
        password = "";
        affiliateid = "";
        authenticated = false;
    }

    public void CheckAuthentication()
    {
        // Recomputed only by this call, so the flag goes stale when the fields are changed
        // afterwards.
        authenticated = !String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password);
    }

    public void WriteToPlayerPrefs()
    {
        PlayerPrefs.SetString(usernameKey, username);
        PlayerPrefs.SetString(passwordKey, password);
        PlayerPrefs.SetString(affiliateidKey, affiliateid);
    }
}
