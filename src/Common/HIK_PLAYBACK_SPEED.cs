/*
 * Playback speed steps are base-2 exponents: value n means 2^n times normal speed, so -4 is 1/16,
 * 0 is 1/1 and 3 is 8/1.
 */
namespace LanraBex.GG.PlayerControl
{
    public enum HIK_PLAYBACK_SPEED
    {
        /// <summary>
        /// MIN and MAX share their values with 1_16 and 16_1, so converting those numbers to text
        /// may yield either name.
        /// </summary>
        HIK_PB_SPEED_MIN = -4,
        HIK_PB_SPEED_1_16 = -4,
        HIK_PB_SPEED_1_8 = -3,
        HIK_PB_SPEED_1_4 = -2,
        HIK_PB_SPEED_1_2 = -1,
        HIK_PB_SPEED_1_1 = 0,
        HIK_PB_SPEED_2_1 = 1,
        HIK_PB_SPEED_4_1 = 2,
        HIK_PB_SPEED_8_1 = 3,
        HIK_PB_SPEED_16_1 = 4,
        HIK_PB_SPEED_MAX = 4,
        HIK_PB_SPEED_INVALID = 100
    }
}
