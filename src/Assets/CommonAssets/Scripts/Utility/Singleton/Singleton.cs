/*
 * Provides two lazy singletons: one for MonoBehaviours, found among loaded objects and cached, and
 * one for plain classes, created with new on first access.
 */
using UnityEngine;

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T I()
	{
		return Instance;
	}

	public static T Instance
	{
		get
		{
			if( instance == null )
			{
				instance = (T)FindObjectOfType(typeof(T));
				
				if( instance == null )
				{
					Debug.LogWarning( typeof(T) + " is nothing" );
				}
			}
			return instance;
		}
	}

    public void DestroyOnAwake()
    {
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
        Destroy(this);
    }

    // 重複チェック
    public bool CheckAlreadyExists()
    {
        // Destroy takes effect at the end of the frame, so the caller should return right after a
        // true result.
        if (this != Instance)
        {
            if (this.gameObject != null)
            {
                Destroy(this.gameObject);
            }
            return true;
        }

        return false;
    }
}


public class Singleton<T> where T : new()
{
	protected static T instance;

	public static T I()
	{
		return Instance;
	}

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}
			return instance;
		}
	}
}
