// Stands in for Prime31's P31RestKit helpers (Prime31.Utils).
using System.Collections;
using System.Text;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            var builder = new StringBuilder();
            Append(builder, obj, 0);
            UnityEngine.Debug.Log(builder.ToString());
        }

        private static void Append(StringBuilder builder, object obj, int depth)
        {
            var dictionary = obj as IDictionary;
            var list = obj as IList;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    builder.Append('\n').Append(' ', depth * 2).Append(entry.Key).Append(": ");
                    Append(builder, entry.Value, depth + 1);
                }
            }
            else if (list != null && !(obj is string))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    builder.Append('\n').Append(' ', depth * 2).Append('[').Append(i).Append("]: ");
                    Append(builder, list[i], depth + 1);
                }
            }
            else
            {
                builder.Append(obj == null ? "null" : obj.ToString());
            }
        }
    }
}
