/*
 * Numeric ids for unlockable game functions, numbered 1 to 24 in one unbroken run. They cover
 * general screens and features, then per-character dungeon, bios and date entries, for use
 * wherever a function unlock is checked.
 */
namespace Config
{
    public enum FunctionUnlockConfig_Type
    {
        Dungeon = 1,
        app = 2,
        card = 3,
        message = 4,
        telephone = 5,
        draw_card = 6,
        evolve = 7,
        upgrade_star = 8,
        open_daily_task = 9,
        open_sign_in = 10,
        open_time_task = 11,
        open_review_story = 12,
        open_dungeon_adam = 13,
        open_dungeon__ben = 14,
        open_dungeon_charlie = 15,
        open_dungeon_naoh = 16,
        open_bios_adam = 17,
        open_bios_ben = 18,
        open_bios_charlie = 19,
        open_bios_noah = 20,
        date_adam = 21,
        date_ben = 22,
        date_charlie = 23,
        date_noah = 24,
    }
}
