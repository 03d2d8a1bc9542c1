/// <summary>
/// Three named values, Vulnerable, Invulerable and Parrying, for tagging a character's current
/// state.
/// </summary>
public enum CharacterState
{
    Vulnerable,
    Invulerable,
    Parrying
}
