/// <summary>
/// Makes the loaders of the picture cache.
/// </summary>
public interface PictureLoaderFactory {
	IPictureLoader create();
	IPictureLoader create(string imageURL);
}
