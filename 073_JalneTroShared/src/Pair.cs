namespace JalneTro.Shared
{
    /// <summary>
    /// Two values kept together, e.g. a column's XML name and its display name.
    /// </summary>
    public class Pair<TLeft, TRight>
    {
        public Pair(TLeft left, TRight right)
        {
            Left = left;
            Right = right;
        }

        public TLeft Left { get; }

        public TRight Right { get; }
    }
}
