/// <summary>
/// Gender sent with a player's details when an account is created.
/// </summary>
public enum UserGender
{
    Male,
}
