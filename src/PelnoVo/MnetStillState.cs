/*
 * Still states; FALSE_MSS equals EMPTY_MSS (0) and TRUE_MSS equals FULL_MSS (1).
 */
namespace PelnoVo
{
    public enum MnetStillState
    {
        FALSE_MSS = 0,
        EMPTY_MSS = 0,
        TRUE_MSS = 1,
        FULL_MSS = 1,
        INPROGRESS_MSS = 2,
        BUSY_MSS = 3

    }
}
