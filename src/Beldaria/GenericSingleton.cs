/*
 * Lazily creates the single instance of a derived type T through reflection the first time
 * Instance is read, and returns that cached object afterwards. Instantiate requires T to declare a
 * parameterless non-public instance constructor and no public instance constructor, and throws
 * InvalidOperationException otherwise.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Beldaria
{
    public abstract class GenericSingleton<T> where T : GenericSingleton<T>
    {
        private static T _instance;

        protected GenericSingleton()
        {
        }

        public static T Instance
        {
            get {
                if (_instance == null) {
                    _instance = Instantiate();
                }

                return _instance;
            }
        }

        static T Instantiate()
        {
            var type = typeof(T);
            var parameterlessNonPublicConstructor =
                type.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);

            // A derived class that declares no constructor gets a public default one, so this
            // lookup returns null and the class is rejected here.
            if (parameterlessNonPublicConstructor == null) {
                throw new InvalidOperationException(
                    "GenericSingleton could not find non-public constructor in class " + type.Name);
            }

            // Rejecting public constructors keeps callers from making extra instances with new T()
            // outside Instance.
            var publicConstructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
            if (publicConstructors.Any()) {
                throw new InvalidOperationException(
                    $"Class: {type.Name} which inherits from GenericSingleton has a public constructor");
            }

            return (T)parameterlessNonPublicConstructor.Invoke(null);
        }
    }
}
