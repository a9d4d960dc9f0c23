/// <summary>
/// Adds no behaviour beyond what the environment base component provides.
/// </summary>
[System.Serializable]
public class EnvFire : EnvComponent {
}
