/*
 * Maps command line arguments onto properties marked with CommandLineAttribute through reflection,
 * and turns property values back into an argument string. ParseAndSet first gathers every "-flag
 * value" or "/flag value" pair into a case-insensitive dictionary. Each marked property then
 * claims its entry by Flag or Name, and whatever is left is returned as unknown arguments.
 * GetCommandLineArguments runs the other way, writing out only values that differ from a defaults
 * object.
 */
namespace QuavoZa.Startup.Bumblebee.CommandLineStuff {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CommandLineParser {
        /// <summary>
        /// Unlike the other methods, this collects every matching attribute on a property, not just
        /// the first.
        /// </summary>
        public static IEnumerable<CommandLineAttribute> GetAttributes<T>() {
            return (from prop in typeof(T).GetProperties() from x in prop.GetCustomAttributes(typeof(CommandLineAttribute), true) select (CommandLineAttribute) x).ToArray();
        }

        public static void ParseAndSet<T>(T instance, string[] args, out KeyValuePair<string,string>[] unknownArguments) {
            var dict = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase);
            var lastArg = string.Empty;
            // For "-port 80 -verbose" the dictionary becomes port=80 and verbose=null. A flag seen
            // twice is reset to null, so its later value wins. A second bare value after one flag,
            // as in "-a 1 2", throws. A value before any flag is stored under an empty key.
            foreach (var x in args) {
                if (x.StartsWith("/") || x.StartsWith("-")) {
                    lastArg = x.Substring(1);
                    dict[lastArg] = null;
                } else {
                    string exVal;
                    if (dict.TryGetValue(lastArg, out exVal)) {
                        if (exVal == null) {
                            dict[lastArg] = x;
                        } else {
                            throw new ArgumentException("Not a valid command line value {" + x + "}");
                        }
                    } else {
                        dict[lastArg] = x;
                    }
                }
            }

            // Only the first CommandLineAttribute on each property is used. Flag is tried before
            // Name, and the matched entry is removed so it is not reported as unknown.
            foreach (var prop in instance.GetType().GetProperties()) {
                var attributes = prop.GetCustomAttributes(typeof(CommandLineAttribute), true);
                if (attributes.Any()) {
                    var attribute = (CommandLineAttribute) attributes.First();
                    string val;
                    if (TryGetAndRemove(dict, attribute, out val)) {
                        // A bare boolean flag has a null value and sets true, while "-x false"
                        // goes through bool.Parse.
                        if (prop.PropertyType == typeof(bool)) {
                            if (string.IsNullOrWhiteSpace(val)) {
                                prop.SetValue(instance, true, null);
                            } else {
                                prop.SetValue(instance, bool.Parse(val), null);
                            }
                        } else if (prop.PropertyType.IsEnum) {
                            // Enum, int and long values use the framework parsers, which throw on
                            // text that does not fit. Any other property type throws.
                            prop.SetValue(instance, Enum.Parse(prop.PropertyType, val), null);
                        } else if (prop.PropertyType == typeof(int)) {
                            prop.SetValue(instance, int.Parse(val), null);
                        } else if (prop.PropertyType == typeof(long)) {
                            prop.SetValue(instance, long.Parse(val), null);
                        } else if (prop.PropertyType == typeof(string)) {
                            prop.SetValue(instance, val, null);
                        } else {
                            throw new Exception("Not valid type {" + prop.PropertyType.FullName + "}");
                        }
                    }
                }
            }

            // Leftover entries keep a null value when their flag had no value.
            unknownArguments = (from x in dict select new KeyValuePair<string, string>(x.Key, x.Value)).ToArray();
        }

        public static IEnumerable<KeyValuePair<System.Reflection.PropertyInfo,CommandLineAttribute>> GetPropertiesWithAttribute(object instance) {
            var items = new List<KeyValuePair<System.Reflection.PropertyInfo, CommandLineAttribute>>();
            foreach (var prop in instance.GetType().GetProperties()) {
                var attributes = prop.GetCustomAttributes(typeof(CommandLineAttribute), true);
                if (attributes.Any()) {
                    items.Add(new KeyValuePair<System.Reflection.PropertyInfo, CommandLineAttribute>(prop, (CommandLineAttribute) attributes.First()));
                }
            }

            return items;
        }

        /// <summary>
        /// Properties are listed from T, but values are read by name from the two objects, which
        /// may be of other types. A property missing on either object is skipped.
        /// </summary>
        public static string GetCommandLineArguments<T>(object currentValues, object defaultValues) {
            var args = new List<string>();
            foreach (var prop in typeof(T).GetProperties()) {
                var attributes = prop.GetCustomAttributes(typeof(CommandLineAttribute), true);
                if (attributes.Any()) {
                    var attribute = (CommandLineAttribute) attributes.First();
                    var existing = currentValues.GetType().GetProperty(prop.Name);
                    var def = defaultValues.GetType().GetProperty(prop.Name);
                    if (existing != null && def != null) {
                        var existingValue = existing.GetValue(currentValues, null);
                        var defValue = def.GetValue(defaultValues, null);
                        // Example: Port 8080 against a default of 80 gives "-p 8080" when Flag is
                        // "p". Equal or null values are left out, and empty or whitespace text is
                        // skipped.
                        if (existingValue != null && !existingValue.Equals(defValue)) {
                            // A true bool becomes a bare flag. A false bool differs only from a true
                            // default, so it is written out as false.
                            if (existingValue is bool) {
                                if ((bool) existingValue) {
                                    args.Add("-" + attribute.Flag);
                                } else {
                                    args.Add("-" + attribute.Flag + " false");
                                }
                            } else {
                                var text = existingValue.ToString();
                                if (!string.IsNullOrWhiteSpace(text)) {
                                    // Text containing a space is wrapped in quotes so it stays one
                                    // argument.
                                    if (text.Contains(" ")) {
                                        args.Add("-" + attribute.Flag + " \"" + text + "\"");
                                    } else {
                                        args.Add("-" + attribute.Flag + " " + text);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return string.Join(" ", args.ToArray());
        }

        /// <summary>
        /// T needs a public parameterless constructor, which GetConstructor looks up. The new
        /// instance is then filled by ParseAndSet.
        /// </summary>
        public static T Parse<T>(string[] args, out KeyValuePair<string, string>[] unknownArguments) {
            var ctor = typeof(T).GetConstructor(new Type[] {});
            var obj = (T) ctor.Invoke(new object[] {});
            ParseAndSet(obj, args, out unknownArguments);
            return obj;
        }

        /// <summary>
        /// Because the matched key is removed, a property given on the line by both Flag and Name
        /// consumes only the Flag entry. The Name entry stays and is reported as unknown.
        /// </summary>
        private static bool TryGetAndRemove(IDictionary<string, string> list, CommandLineAttribute attr, out string value) {
            if (list.TryGetValue(attr.Flag, out value)) {
                list.Remove(attr.Flag);
                return true;
            }

            if (list.TryGetValue(attr.Name, out value)) {
                list.Remove(attr.Name);
                return true;
            }

            return false;
        }
    }
}
