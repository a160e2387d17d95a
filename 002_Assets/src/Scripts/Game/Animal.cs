/// <summary>
/// The animals a mission can cut. CHICKEN is the chicken's other name.
/// </summary>
public enum Animal
{
    Chicken,
    DuckFullCut,
    DuckFullCut2,
    DuckCutPart1,
    DuckCutPart2,
    DuckCutPart3,
    CHICKEN = Chicken
}
