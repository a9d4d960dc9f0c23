/*
 * Two serializable structs with the same fields: name, score, developer score, stars and a locked
 * flag.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct Location{
    public string name;
    public int score;
    public int developerscore;
    public int stars;
    public bool locked;
}

[System.Serializable]
public struct MG{
    public string name;
    public int score;
    public int developerscore;
    public int stars;
    public bool locked;
}
