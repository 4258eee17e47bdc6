/*
 * Holds shared constants and lookup tables for characters. These cover the weight category names,
 * injury level names, item slot and name length limits, and the stat names with their matching
 * enum. The tables map stat or fight-parameter keys to icon names and map each weight category to
 * generation parameters. genParams is keyed by the same three category constants that make up the
 * categories array.
 */
using System;
using System.Collections.Generic;

public class CharacterAttributes
{
  public const String LIGHT_CATEGORY = "LIGHT";
  public const String MIDDLE_CATEGORY = "MIDDLE";
  public const String HEAVY_CATEGORY = "HEAVY";

  public const string InjuryMinor = "minor";
  public const string InjuryAverage = "average";
  public const string InjurySevere = "severe";

  public const int minItemSlot = 1;
  public const int maxItemSlot = 4;
  public const int numStats = 5;
  public const String LEVEL_NAME = "level";
  public const String TRAINING_LEVEL_NAME = "training_level";

  public const int MIN_NICK_CHARS = 3;
  public const int MIN_NAME_CHARS = 3;
  public const int MAX_NICK_CHARS = 18;
  public const int MAX_NAME_CHARS = 18;

  public const int MAX_LEVELS = 50;

  public static readonly string[] info = new string[4]
    {
      "name",
      "alias",
      "nation",
      "weight"
    };

  /// <summary>
  /// Uses the same names in the same order as the CharacterStats enum, so a stat's enum value works
  /// as its index here; numStats equals this length.
  /// </summary>
  public static readonly string[] stats = new string[5]
    {
      "agility",
      "attack",
      "defense",
      "stamina",
      "strength"
    };

  /// <summary>
  /// Six entries, all zero, because no initializer values are given.
  /// </summary>
  public static readonly int[] base_visual_levels = new int[6];

  public static readonly string[] categories = new string[3]
    {
      LIGHT_CATEGORY,
      MIDDLE_CATEGORY,
      HEAVY_CATEGORY
    };

  public enum CharacterStats
  {
    agility,
    attack,
    defense,
    stamina,
    strength
  }

  /// <summary>
  /// Holds a scale range and a list of model names for one weight category; the fields are set only
  /// in the constructor.
  /// </summary>
  public class GenParams
  {
    public readonly float scaleMin;
    public readonly float scaleMax;
    public readonly string[] models;

    public GenParams(float s, float m, string[] body)
    {
      scaleMin = s;
      scaleMax = m;
      models = body;
    }
  }
  /// <summary>
  /// Keys are the five stat names plus energy and two percentage keys. KO% and KORECOVERY% also
  /// appear in figth_params_icons, where their values lack the shop/ prefix.
  /// </summary>
  public static Dictionary<String, String> stats_icons = new Dictionary<String, String>(){
    {"energy","ico_energy"}, 
    {"attack","ico_attack"},
    {"defense","ico_defense"},
    {"strength","ico_force"},
    {"agility","ico_agility"}, 
    {"stamina","ico_stamina"},
    {"KO%","shop/consum_KOlethal"},
    {"KORECOVERY%","shop/consum_KOrecovery"},
  };
  public static Dictionary<String, String> figth_params_icons = new Dictionary<String, String>(){
    {"ATTACK%","consum_greatattack"}, 
    {"DEFENSE%","consum_greatdefense"},
    {"KO%","consum_KOlethal"},
    {"KORECOVERY%","consum_KOrecovery"},
  };
  
  /// <summary>
  /// In each entry scaleMin is below scaleMax, and the ranges do not overlap: light spans 0.95 to
  /// 1, middle 1.1 to 1.15, and heavy 1.25 to 1.3.
  /// </summary>
  public static Dictionary<string, GenParams> genParams = new Dictionary<string, GenParams>()
  {
    { LIGHT_CATEGORY, new GenParams(0.95f, 1f, new[] { "MAGRO" })},
    { MIDDLE_CATEGORY, new GenParams(1.1f, 1.15f, new[] {"MEDIO" })},
    { HEAVY_CATEGORY, new GenParams(1.25f, 1.3f, new[] { "GROSSO" })}
  };
}
