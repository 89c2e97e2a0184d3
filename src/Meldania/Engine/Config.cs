using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Meldania.Engine
{
    /// <summary>
    /// Settings read from Resources/&lt;TypeName&gt;.json. Each type is loaded once and the same
    /// object is handed out afterwards; a missing file gives null.
    /// </summary>
    public class Config
    {
        private static readonly Dictionary<Type, object> loaded = new Dictionary<Type, object>();

        public static T Find<T>() where T : class
        {
            object config;
            if (!loaded.TryGetValue(typeof(T), out config))
            {
                TextAsset asset = Resources.Load<TextAsset>(typeof(T).Name);
                config = asset == null ? null : JsonConvert.DeserializeObject<T>(asset.text);
                loaded[typeof(T)] = config;
            }
            return (T)config;
        }
    }

    /// <summary>
    /// Marks a class that is read through Config.Find without deriving from Config.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute : Attribute
    {
    }
}
