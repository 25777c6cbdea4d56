/*
 * Defines a grid position as a row and column pair.
 */
namespace Define.GameRule
{
    public class SlotPos
    {
        public int row;
        public int column;

        public SlotPos(int r, int c)
        {
            row = r;
            column = c;
        }
    }
} //end of namespace
