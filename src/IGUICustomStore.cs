/// <summary>
/// Store UI callbacks for item selection by id and display by index.
/// </summary>
public interface IGUICustomStore
{
	void ItemSelected(string id);

	void ItemShown(int index);
	bool inputActive{get;}
}
