/// <summary>
/// Boosters applied by GameManager.UseBooster: fire ball, larger paddle, five extra moves.
/// </summary>
public enum Booster { Fireball, Paddle, Limit }
