/*
 * Builds one lazy instance per type T through its non-public parameterless constructor, found by
 * reflection; a failure to get one is raised as SingletonException.
 */
using System;
using System.Reflection;

public static class Singleton<T> where T : class
{
    static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                ConstructorInfo constructor = null;

                try
                {
                    constructor = typeof(T).GetConstructor(
                      BindingFlags.Instance | BindingFlags.NonPublic,
                      null, new Type[0], null);
                }
                catch (Exception e)
                {
                    throw new SingletonException(e);
                }

                // IsAssembly marks an internal constructor, which the lookup finds but which is
                // refused here, just as a missing one is.
                if (constructor == null || constructor.IsAssembly)
                    throw new SingletonException(
                      string.Format("A private or protected constructor is missing for '{0}'.",
                      typeof(T).Name));

                // Runs once; later reads return the stored instance.
                m_instance = (T)constructor.Invoke(null);
            }

            return m_instance;
        }
    }
}

public class SingletonException : Exception
{
    public SingletonException()
    {
    }

    public SingletonException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Wraps a reflection failure with no message of its own.
    /// </summary>
    public SingletonException(Exception innerException)
        : base(null, innerException)
    {
    }

    public SingletonException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
