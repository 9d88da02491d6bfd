/*
 * Holds the player's profile as process-wide static fields. GameManager.GetGameData fills most of
 * them from stored preferences.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GameData
{
    public static List<int> SkinIndexs = new List<int>();
    public static List<int> ChallengeTask = new List<int>();
    public static string ID;
    public static int SkinIndex;
    public static int Level;
    public static int Exp;
    public static int MaxGameScore;
    public static int GameToken;
    public static int MaxNumber;
    public static int DebrisCount;
    public static int GameCount;
    public static int ChallengeSuccessCount;
}
