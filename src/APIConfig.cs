/*
 * Loads a list of named endpoint addresses from APIConfig.json beside the program once, when the
 * class is first used. GetEndpoint looks an address up by exact name and gives null when no entry
 * matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class APIEndpoint
{
    public string Name;
    public string Url;
}

[Serializable]
public class APIConfig
{
    public static readonly APIConfig Instance = JsonUtility.FromJson<APIConfig>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "APIConfig.json")));
    public List<APIEndpoint> Endpoints = new List<APIEndpoint>();

    public string GetEndpoint(string name)
    {
        return Endpoints.Find(endpoint => endpoint.Name == name)?.Url;
    }
}
