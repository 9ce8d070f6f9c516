/// <summary>
/// Holds string identifiers for one leaderboard and ten achievements, so callers refer to them by
/// constant name instead of repeating literal strings; each value is its field name in upper case
/// with ID inserted after the first word.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Being const, each value is copied into calling code at compile time, so changing one means
    /// rebuilding every assembly that uses it.
    /// </summary>
    public const string leaderboard_top_runners = "LEADERBOARD_ID_TOP_RUNNERS";
    public const string achievement_completar_5_niveles = "ACHIEVEMENT_ID_COMPLETAR_5_NIVELES";
    public const string achievement_completar_10_niveles = "ACHIEVEMENT_ID_COMPLETAR_10_NIVELES";
    public const string achievement_completar_21_niveles = "ACHIEVEMENT_ID_COMPLETAR_21_NIVELES";
    public const string achievement_completar_sets_tematicos = "ACHIEVEMENT_ID_COMPLETAR_SETS_TEMATICOS";
    public const string achievement_comprar_un_item_store = "ACHIEVEMENT_ID_COMPRAR_UN_ITEM_STORE";
    public const string achievement_set_loro = "ACHIEVEMENT_ID_SET_LORO";
    public const string achievement_set_geisha = "ACHIEVEMENT_ID_SET_GEISHA";
    public const string achievement_set_disco = "ACHIEVEMENT_ID_SET_DISCO";
    public const string achievement_ganar_una_partida_multijugador = "ACHIEVEMENT_ID_GANAR_UNA_PARTIDA_MULTIJUGADOR";
    public const string achievement_complete_all_levels_rio = "ACHIEVEMENT_ID_COMPLETE_ALL_LEVELS_RIO";
}
