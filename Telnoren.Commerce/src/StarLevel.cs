/*
 * Star counts 0 to 5, each member's value equal to its number of stars.
 */
namespace Telnoren.Commerce
{
    /// <summary>
    /// 产品评级星数
    /// </summary>
    public enum StarLevel
    {
        None = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5
    }
}
