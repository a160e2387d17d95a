/// <summary>
/// The hand that holds the knife.
/// </summary>
public enum UserLaterality
{
    Left,
    Right
}
