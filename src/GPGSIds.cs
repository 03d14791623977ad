/// <summary>
/// Holds string constants for achievement and leaderboard IDs so other code can refer to them by
/// name instead of repeating each literal. Because every member is const, its value is copied into
/// each calling assembly at compile time, so a changed value only takes effect in callers that are
/// rebuilt. Members prefixed achievement_ name achievements, and exactly one member, prefixed
/// leaderboard_, names a leaderboard. The class holds no state and has no methods, and nothing here
/// checks that a value is unique or well formed, so a wrong value compiles fine and only surfaces
/// when the ID is used at run time.
/// </summary>
public static class GPGSIds {
	/// <summary>
	/// Each value repeats its member's suffix in upper case after a kind prefix; keeping that
	/// pattern when adding entries keeps names and values easy to match by search.
	/// </summary>
	public const string achievement_untouchable = "YOUR_ACHIEVEMENT_ID_UNTOUCHABLE";
	public const string achievement_new_in_class = "YOUR_ACHIEVEMENT_ID_NEW_IN_CLASS";
	public const string achievement_space_marine = "YOUR_ACHIEVEMENT_ID_SPACE_MARINE";
	public const string achievement_so_much_stuff = "YOUR_ACHIEVEMENT_ID_SO_MUCH_STUFF";
	public const string achievement_double_unicorn = "YOUR_ACHIEVEMENT_ID_DOUBLE_UNICORN";
	public const string achievement_flyby = "YOUR_ACHIEVEMENT_ID_FLYBY";
	public const string achievement_survivor = "YOUR_ACHIEVEMENT_ID_SURVIVOR";
	public const string achievement_full_garage = "YOUR_ACHIEVEMENT_ID_FULL_GARAGE";
	public const string achievement_hard_to_kill = "YOUR_ACHIEVEMENT_ID_HARD_TO_KILL";
	public const string achievement_ship_collector = "YOUR_ACHIEVEMENT_ID_SHIP_COLLECTOR";
	public const string achievement_veteran = "YOUR_ACHIEVEMENT_ID_VETERAN";
	public const string achievement_hungry_fella = "YOUR_ACHIEVEMENT_ID_HUNGRY_FELLA";
	public const string achievement_close_call = "YOUR_ACHIEVEMENT_ID_CLOSE_CALL";
	public const string achievement_explosives_expert = "YOUR_ACHIEVEMENT_ID_EXPLOSIVES_EXPERT";
	/// <summary>
	/// Several members share the crystal_catcher stem with different leading words; this class
	/// gives them no order or relation, so any ranking between them has to come from the code that
	/// uses them.
	/// </summary>
	public const string achievement_crystal_catcher = "YOUR_ACHIEVEMENT_ID_CRYSTAL_CATCHER";
	public const string achievement_anti_gravity = "YOUR_ACHIEVEMENT_ID_ANTI_GRAVITY";
	public const string achievement_madness_minutes = "YOUR_ACHIEVEMENT_ID_MADNESS_MINUTES";
	public const string achievement_heart_breaker = "YOUR_ACHIEVEMENT_ID_HEART_BREAKER";
	public const string achievement_lucky_you = "YOUR_ACHIEVEMENT_ID_LUCKY_YOU";
	public const string achievement_power_hour = "YOUR_ACHIEVEMENT_ID_POWER_HOUR";
	public const string achievement_best_birthday_ever = "YOUR_ACHIEVEMENT_ID_BEST_BIRTHDAY_EVER";
	public const string achievement_cereal_killer = "YOUR_ACHIEVEMENT_ID_CEREAL_KILLER";
	public const string achievement_cool_crew = "YOUR_ACHIEVEMENT_ID_COOL_CREW";
	public const string achievement_birdy_is_home = "YOUR_ACHIEVEMENT_ID_BIRDY_IS_HOME";
	public const string achievement_grand_opening = "YOUR_ACHIEVEMENT_ID_GRAND_OPENING";
	public const string achievement_master_crystal_catcher = "YOUR_ACHIEVEMENT_ID_MASTER_CRYSTAL_CATCHER";
	public const string achievement_mine_sweeper = "YOUR_ACHIEVEMENT_ID_MINE_SWEEPER";
	public const string achievement_novice_crystal_catcher = "YOUR_ACHIEVEMENT_ID_NOVICE_CRYSTAL_CATCHER";
	public const string achievement_more_is_better = "YOUR_ACHIEVEMENT_ID_MORE_IS_BETTER";
	public const string achievement_heart_to_catch = "YOUR_ACHIEVEMENT_ID_HEART_TO_CATCH";
	/// <summary>
	/// The only leaderboard ID, placed among the achievement IDs rather than grouped apart, so
	/// search for the leaderboard_ prefix to find every leaderboard reference.
	/// </summary>
	public const string leaderboard_high_scores = "YOUR_LEADERBOARD_ID_HIGH_SCORES";
	public const string achievement_shiny_rides = "YOUR_ACHIEVEMENT_ID_SHINY_RIDES";
	public const string achievement_boom = "YOUR_ACHIEVEMENT_ID_BOOM";
	public const string achievement_expert_crystal_catcher = "YOUR_ACHIEVEMENT_ID_EXPERT_CRYSTAL_CATCHER";
	public const string achievement_space_god = "YOUR_ACHIEVEMENT_ID_SPACE_GOD";
	public const string achievement_skilled_crystal_catcher = "YOUR_ACHIEVEMENT_ID_SKILLED_CRYSTAL_CATCHER";
	public const string achievement_good_point = "YOUR_ACHIEVEMENT_ID_GOOD_POINT";
	public const string achievement_extreme_survivor = "YOUR_ACHIEVEMENT_ID_EXTREME_SURVIVOR";
	public const string achievement_the_gang = "YOUR_ACHIEVEMENT_ID_THE_GANG";
	public const string achievement_loyal = "YOUR_ACHIEVEMENT_ID_LOYAL";
	public const string achievement_starlord = "YOUR_ACHIEVEMENT_ID_STARLORD";
	public const string achievement_big_fish = "YOUR_ACHIEVEMENT_ID_BIG_FISH";
	public const string achievement_what_can_i_get_you = "YOUR_ACHIEVEMENT_ID_WHAT_CAN_I_GET_YOU";
	public const string achievement_heartwarming = "YOUR_ACHIEVEMENT_ID_HEARTWARMING";
	public const string achievement_space_invader = "YOUR_ACHIEVEMENT_ID_SPACE_INVADER";
	public const string achievement_long_trip = "YOUR_ACHIEVEMENT_ID_LONG_TRIP";
	public const string achievement_stolen_heart = "YOUR_ACHIEVEMENT_ID_STOLEN_HEART";
	public const string achievement_here_for_another = "YOUR_ACHIEVEMENT_ID_HERE_FOR_ANOTHER";
	public const string achievement_bomberman = "YOUR_ACHIEVEMENT_ID_BOMBERMAN";
	public const string achievement_vacuum_cleaner = "YOUR_ACHIEVEMENT_ID_VACUUM_CLEANER";
	public const string achievement_new_ride = "YOUR_ACHIEVEMENT_ID_NEW_RIDE";
	public const string achievement_lots_of_love = "YOUR_ACHIEVEMENT_ID_LOTS_OF_LOVE";
	public const string achievement_special_delivery = "YOUR_ACHIEVEMENT_ID_SPECIAL_DELIVERY";
	public const string achievement_gotta_catch_em_all = "YOUR_ACHIEVEMENT_ID_GOTTA_CATCH_EM_ALL";
	public const string achievement_we_are_open = "YOUR_ACHIEVEMENT_ID_WE_ARE_OPEN";
	public const string achievement_whats_inside = "YOUR_ACHIEVEMENT_ID_WHATS_INSIDE";
	public const string achievement_stinky_hands = "YOUR_ACHIEVEMENT_ID_STINKY_HANDS";
	public const string achievement_333333 = "YOUR_ACHIEVEMENT_ID_333333";
	public const string achievement_im_sorry = "YOUR_ACHIEVEMENT_ID_IM_SORRY";
	/// <summary>
	/// Members are neither grouped nor sorted, so a new entry can go anywhere in the list;
	/// duplicated values would compile silently.
	/// </summary>
	public const string achievement_unwrapped = "YOUR_ACHIEVEMENT_ID_UNWRAPPED";
}
