namespace Selnotec.My.Data
{
    /// <summary>
    /// The direction in which a row is moved.
    /// </summary>
    public enum RowMoveAction : long
    {
        /// <summary>
        /// Implicit values 0 and 1; order matters.
        /// </summary>
        Increase,
        MoveDown = Increase,
        RowDown = Increase,
        IncreaseDisplayOrder = Increase,
        Decrease,
        MoveUp = Decrease,
        Up = Decrease,
        RowUp = Decrease,
        DecreaseDisplayOrder = Decrease
    }
}
