/*
 * Holds the game's static catalogue of skins, helmets, themes and levels as parallel arrays, where
 * entries at the same index in a group describe the same item, and turns those indexes into names,
 * prices and resource paths. Level data lives in the private details table. A static constructor
 * builds a name-to-index dictionary from it, so a scene or level name can be turned into an index.
 * Every other level getter then reads details or levelNames by that index. Lookups by name return
 * -1 when nothing matches, while getters that take an index read the arrays directly.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelData
{
	/// <summary>
	/// The values match the indexes of the theme arrays below, so a Theme cast to int can index
	/// themePrice, themeName and themeDisplayName; for example, (int)Theme.Mayan is 3.
	/// </summary>
	public enum Theme
	{
		Jurassic = 0,
		Prehisteria,
		Caveman,
		Mayan,
		IceAge
	}
	/// <summary>
	/// The values match the indexes of the helmet arrays: (int)Helmet.Brick is 2, which reads
	/// helmetPrice[2] = 5000 and helmetName[2] = "Brick".
	/// </summary>
	public enum Helmet
	{
		None = 0,
		Novelty,
		Brick,
		Freeze,
		Invisible,
		Booster,
		Magnetic
	}
	/// <summary>
	/// These counts equal the lengths of the skin, helmet and theme arrays (42, 7 and 5), so they
	/// must be kept in step when entries are added.
	/// </summary>
	public const int SKIN_COUNT = 42;
	public const int HELMET_COUNT = 7;
	public const int THEME_COUNT = 5;
	
	/// <summary>
	/// This holds the price per skin index, and index 0 costs 0.
	/// </summary>
	public static int[] skinPrice = {0,100,100,100,100,100, 100,100, 5000,5000,5000,5000,5000,5000,5000,5000,5000,5000, 5000, 7500,7500,7500, 15000,15000,15000,15000, 25000,25000,25000,25000,25000,25000, 10000,10000,10000,10000,10000, 15000,15000,15000, 25000,25000};

	/// <summary>
	/// skinName builds resource paths and skinDisplayName is the shown text; both are indexed like
	/// skinPrice.
	/// </summary>
	public static string[] skinName =  {"Blue", "Jurassic", "Black","Green","Brown","Pink","Purple","Red", "Cretaceous","StoneAge","Mayan","Camo","Cheerleader","Tropical","Burnt", "Ballet","Hearts","Floral", "Football", "Egg", "Hippie","Disco","Pirate","Clown", "Knight","Angel","Zombie","HotRod","Skeleton","Witch","Robot","Ninja", "FLAG_AUS", "FLAG_CAN", "FLAG_US", "Tartan","Lederhosen", "Ice_Sculpture", "Penguin","Skier","Snow", "Walker"};
	public static string[] skinDisplayName = {"Original", "Jurassic", "Black","Green","Brown","Pink","Purple","Red", "Cretaceous","StoneAge","Mayan","Camo","Cheerleader","Tropical","Burnt", "Ballet","Hearts","Floral", "Football", "Egg", "Hippie","Disco","Pirate","Clown", "Knight","Angel","Zombie","HotRod","Skeleton","Witch","Robot","Ninja","Australian", "Canadian", "USA", "Tartan","Lederhosen", "Ice Sculpture", "Penguin","Skier", "Jon Crow", "Dodo Walker"};
	/// <summary>
	/// Index 0 gives "PlayerSkins/PL_SK_Blue"; any index outside 0..41 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string GetResourcePath_SkinMat( int index )	{ return "PlayerSkins/PL_SK_"+ skinName[index]; }
	
	// helmet setup
	public static int[] helmetPrice = {0, 200, 5000, 10000, 15000, 20000, 25000};
	public static string[] helmetName =  {"None","Novelty","Brick","Freeze","Invisible","Booster","Magnetic"};
	public static string[] helmetDisplayName =  {"None","Fart!","Brick","Freeze","Invisible","Booster","Magnetic"};
	public static string[] helmetDesc =  {"","Fartastic fun!","Break through destructible walls to improve times and open bonus paths",
		"Moving obstacles like eggs and moving rocks are frozen still","Enemies can’t see you so they won’t attack","Double starting speed boosts to improve times","Coins are magnetized so you can collect more at once"};
	/// <summary>
	/// The mesh and the material share the helmet name under different folders: index 2 gives
	/// "PL_DoDo_Helmets/PL_Helmet_Brick" here and "PL_DoDo_Helmets/Materials/PL_Helmet_Brick" on
	/// the next line.
	/// </summary>
	public static string GetResourcePath_HelmetMesh( int index ) { return "PL_DoDo_Helmets/PL_Helmet_"+ helmetName[index]; }
	public static string GetResourcePath_HelmetMat( int index ) { return "PL_DoDo_Helmets/Materials/PL_Helmet_"+ helmetName[index]; }
	
	// graphic themes
	public static int[] themePrice = { 0,15000,60000,60000,60000 };
	/// <summary>
	/// There is one entry per theme index, alongside themePrice.
	/// </summary>
	public static int[] starBonusAmount = { 15000,15000,15000,15000,15000 };
	public static string[] themeName = { "Jurassic", "Prehisteria", "Caveman", "Mayan", "IceAge" };
	public static string[] themeDisplayName = { "Jurassic", "Cretaceous", "Stone Age", "Mayan", "The Ice Age" };
	public static string GetThemeDisplayName( int theme ) { return themeDisplayName[theme]; }
	/// <summary>
	/// This is a linear, case-sensitive search of themeName. "Caveman" gives 2, while a display
	/// name such as "Stone Age", or a null, matches nothing and gives -1.
	/// </summary>
	public static int GetThemeIndex( string theme ) 
	{
		for( int i = 0 ; i < themeName.Length ; i++ ) 
			if( themeName[i].Equals( theme ) ) 
				return i;
		return -1;
	}
	
	/// <summary>
	/// These are display titles by level index: entry i titles details[i], so their order must
	/// follow details.
	/// </summary>
	private static string[] levelNames = new string[] 
	{
		"Dino Dawn",
		"Volcanic Wrecks",
		"Dinorama",
		"Eggsploration",
		"Terrordactyl",
		"Crocodile Crunch",
		"Scorpion Scare",
		"Tectonic Terror",
		"Crabtastic",
		"Swamp Stomping",
		"Crab Soup",
		"Caveman Capers",
		"Let's Go Clubbing",
		"Bonehenge Rising",
		"A Mammoth Task",
		"Sabertooth Showdown",
		"NeanderFalls",
		"Anaconda Awakens",
		"Maize Madness",
		"Cave In",
		"Stone Temples",
		"Chicken Hitza!",
		"Survivor Reviver",
		"Winter is Coming",
		"Ice Ice Baby",
		"Eski-No",
		"Walrus Woes",
		"Cold Feet",
		"Snow Good",
	};
	
	/// <summary>
	/// Describes one level. name is the key used for lookups and matches the loaded scene's name,
	/// starTimes holds three decreasing times, and flags left unset default to false.
	/// </summary>
	public class Details
	{
		public string name;
		public Theme theme;
		public int unlock;
		public bool firstOfTheme;
		public bool lastOfTheme;
		public float[] starTimes;
	}
	/// <summary>
	/// The order here defines the level index used by every getter, by levelNames and by
	/// gpgLeaderboardIds. Themes run in consecutive blocks (5 Jurassic, then 6 each of the others,
	/// 29 in all), with firstOfTheme and lastOfTheme set on each block's ends. The IceAge entries
	/// set no unlock, so theirs is 0.
	/// </summary>
	private static Details[] details =
	{	
		// jurassic
		new Details { name = "Jurassic_01", theme= Theme.Jurassic, unlock=0, firstOfTheme=true, starTimes = new float[] {85,75,65} },
		new Details { name = "Jurassic_02", theme= Theme.Jurassic, unlock=1, starTimes = new float[] {85,75,65} },
		new Details { name = "Jurassic_03", theme= Theme.Jurassic, unlock=2, starTimes = new float[] {85,75,65} },
		new Details { name = "Jurassic_04", theme= Theme.Jurassic, unlock=4, starTimes = new float[] {85,75,65} },
		new Details { name = "Jurassic_05", theme= Theme.Jurassic, unlock=5, lastOfTheme=true, starTimes = new float[] {85,75,65} },
		
		// cretaceous
		new Details { name = "Prehisteria_01", theme= Theme.Prehisteria, unlock=7, firstOfTheme=true, starTimes = new float[] {100,75,65} },
		new Details { name = "Prehisteria_02", theme= Theme.Prehisteria, unlock=9, starTimes = new float[] {100,85,70} },
		new Details { name = "Prehisteria_03", theme= Theme.Prehisteria, unlock=11, starTimes = new float[] {100,85,70} },
		new Details { name = "Prehisteria_04", theme= Theme.Prehisteria, unlock=13, starTimes = new float[] {100,80,70} },
		new Details { name = "Prehisteria_05", theme= Theme.Prehisteria, unlock=15, starTimes = new float[] {100,85,70} },
		new Details { name = "Prehisteria_06", theme= Theme.Prehisteria, unlock=15, lastOfTheme=true, starTimes = new float[] {100,75,70} },
		
		// stone age
		new Details { name = "Caveman_01", theme= Theme.Caveman, unlock=18, firstOfTheme=true, starTimes = new float[] {95,70,60} },
		new Details { name = "Caveman_02", theme= Theme.Caveman, unlock=20, starTimes = new float[] {95,80,65} },
		new Details { name = "Caveman_03", theme= Theme.Caveman, unlock=22, starTimes = new float[] {95,75,60} },
		new Details { name = "Caveman_04", theme= Theme.Caveman, unlock=25, starTimes = new float[] {95,70,60} },
		new Details { name = "Caveman_05", theme= Theme.Caveman, unlock=27, starTimes = new float[] {95,70,60} },
		new Details { name = "Caveman_06", theme= Theme.Caveman, unlock=27, lastOfTheme=true, starTimes = new float[] {95,75,65} },
		
		// mayans
		new Details { name = "Mayan_01", theme= Theme.Mayan, unlock=32, firstOfTheme=true, starTimes = new float[] {100,85,70} },
		new Details { name = "Mayan_02", theme= Theme.Mayan, unlock=35, starTimes = new float[] {120,110,95} },
		new Details { name = "Mayan_03", theme= Theme.Mayan, unlock=38, starTimes = new float[] {100,80,70} },
		new Details { name = "Mayan_04", theme= Theme.Mayan, unlock=41, starTimes = new float[] {100,80,70} },
		new Details { name = "Mayan_05", theme= Theme.Mayan, unlock=46, starTimes = new float[] {110,100,85} },
		new Details { name = "Mayan_06", theme= Theme.Mayan, unlock=46, lastOfTheme=true, starTimes = new float[] {120,110,95} },
		
		// ice age
		new Details { name = "IceAge_01", theme= Theme.IceAge, firstOfTheme=true, starTimes = new float[] {90,75,65} },
		new Details { name = "IceAge_02", theme= Theme.IceAge, starTimes = new float[] {90,75,65} },
		new Details { name = "IceAge_03", theme= Theme.IceAge, starTimes = new float[] {90,75,65} },
		new Details { name = "IceAge_04", theme= Theme.IceAge, starTimes = new float[] {90,75,65} },
		new Details { name = "IceAge_05", theme= Theme.IceAge, starTimes = new float[] {90,75,65} },
		new Details { name = "IceAge_06", theme= Theme.IceAge, lastOfTheme=true, starTimes = new float[] {90,75,65} },
		
	};
	/// <summary>
	/// The static constructor fills this, mapping each details name to its index.
	/// </summary>
	static Dictionary<string, int> levelIndex = null;
	/// <summary>
	/// This is set from details during type initialization and is 29 with the current table.
	/// </summary>
	public static int LEVEL_COUNT = details.Length;
	
	/// <summary>
	/// Holds one leaderboard id per level index, in details order.
	/// </summary>
	public static readonly string[] gpgLeaderboardIds = new string[]
	{
		"LEADERBOARD_ID_01", // Dino Dawn
		"LEADERBOARD_ID_02", // Volcanic Wrecks
		"LEADERBOARD_ID_03", // Dinorama
		"LEADERBOARD_ID_04", // Eggsploration
		"LEADERBOARD_ID_05", // Terrordactyl
		"LEADERBOARD_ID_06", // Crocodile Crunch
		"LEADERBOARD_ID_07", // Scorpion Scare
		"LEADERBOARD_ID_08", // Tectonic terror
		"LEADERBOARD_ID_09", // Crabtastic
		"LEADERBOARD_ID_10", // Swamp Stomping
		"LEADERBOARD_ID_11", // Crab Soup
		"LEADERBOARD_ID_12", // Caveman Capers
		"LEADERBOARD_ID_13", // Let's Go Clubbing
		"LEADERBOARD_ID_14", // Bonehenge Rising
		"LEADERBOARD_ID_15", // A Mammoth Task
		"LEADERBOARD_ID_16", // Sabertooth Showdown
		"LEADERBOARD_ID_17", // NeanderFalls
		"LEADERBOARD_ID_18", // Anaconda Awakens
		"LEADERBOARD_ID_19", // Maize Madness
		"LEADERBOARD_ID_20", // Cave In
		"LEADERBOARD_ID_21", // Stone Temples
		"LEADERBOARD_ID_22", // Chicken Hitza!
		"LEADERBOARD_ID_23", // Survivor Reviver
		"LEADERBOARD_ID_24", // Winter is Coming
		"LEADERBOARD_ID_25", // Ice Ice Baby
		"LEADERBOARD_ID_26", // Eski-No
		"LEADERBOARD_ID_27", // Walrus Woes
		"LEADERBOARD_ID_28", // Cold Feet
		"LEADERBOARD_ID_29", // Snow Good
	};
	
	/// <summary>
	/// This runs once before the class is first used and after the field initializers, so details
	/// is already built. Dictionary.Add throws ArgumentException if two entries share a name, which
	/// forces level names to be unique.
	/// </summary>
	static LevelData()
	{
		levelIndex = new Dictionary<string, int>( details.Length );
		for( int i = 0 ; i < details.Length ; i++ )
			levelIndex.Add( details[i].name, i );
	}
	
	/// <summary>
	/// This is an exact-name lookup: "Caveman_01" gives 11 and an unknown name gives -1. A null
	/// name makes ContainsKey throw ArgumentNullException.
	/// </summary>
	public static int GetLevelIndex( string levelName )
	{
		if( !levelIndex.ContainsKey( levelName ) )
			return -1;
		return levelIndex[levelName];
	}
	/// <summary>
	/// This uses the active scene's name, so it yields -1 in any scene whose name is not in
	/// details.
	/// </summary>
	public static int GetLoadedLevelIndex() { return GetLevelIndex( Application.loadedLevelName ); }
	/// <summary>
	/// These getters index details or levelNames directly, so a -1 from a lookup, or any index
	/// outside 0..LEVEL_COUNT-1, throws IndexOutOfRangeException. GetStarTimes returns the stored
	/// array itself, so any change made to it persists.
	/// </summary>
	public static float[] GetStarTimes( int level ) { return details[level].starTimes; }
	public static string GetLevelName( int level ) { return details[level].name; }
	public static string GetLevelDisplayName( int level ) { return levelNames[level]; }
	public static Theme GetLevelTheme( int level ) { return details[level].theme; }
	public static bool GetLevelIsFirstOfTheme( int level ) { return details[level].firstOfTheme; }
	public static bool GetLevelIsLastOfTheme( int level ) { return details[level].lastOfTheme; }
}
