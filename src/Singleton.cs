/*
 * Gives each T one shared instance, created by a static field initializer and read through
 * Instance.
 */
using UnityEngine;

public class Singleton<T> where T : new()
{
    public static T Instance 
    {
        get
        {
            return ms_Instance;
        }
    }

    protected Singleton()
    {
    }

    protected static readonly T ms_Instance = new T();
}
