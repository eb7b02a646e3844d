// What a cell of the landscaping grid holds.
public enum GridType
{
	None = 0,
	Track,
	Decor,
}
