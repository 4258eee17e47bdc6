/// <summary>
/// Shares one T per type through ServiceLocator, created by CreateInstance with new T().
/// </summary>
public class Singleton<T> where T : class, new()
{
	public static T Instance
	{
		get
		{
			return ServiceLocator.Get<T>();
		}
	}
	
	public static void CreateInstance() 
	{
		T instance = new T();
		ServiceLocator.Register<T>( instance );
	}
}
