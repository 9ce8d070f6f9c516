/// <summary>
/// Two parameterless hooks for pool activation and deactivation of an object.
/// </summary>
public interface IPooleable {

	void OnPoolActivate ();

	void OnPoolDeactivate ();
}
