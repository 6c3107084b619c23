/*
 * Wraps Microsoft.Win32 registry access around one stored target: a subkey path, a hive chosen by
 * RegDomain, and a value name, which the write-only properties can change between calls. Each
 * operation has overloads that either use these stored fields or take the path, hive or name as
 * arguments. Overloads that take a path but no hive still use the stored hive. Reads and deletes
 * first confirm the key or value with KeyExists or ValueExists, then get a handle from OpenKey,
 * which resolves the root through GetRootKey. Writes create the stored subkey when it is missing
 * and then open it writable, and most failures come back as false or null.
 */
using Microsoft.Win32;

namespace VBAIndenter.Helpers
{
    internal class RegistryHelper
    {
        /// <summary>
        /// Subkey path relative to the hive, used by every overload that takes no subKey argument;
        /// when it is empty or null those overloads return early with false, null or no action.
        /// </summary>
        private string _subKey;

        /// <summary>
        /// Hive selector passed to GetRootKey. Overloads that take a subKey but no RegDomain still
        /// read this field, so ValueExists(name, subKey) looks under the stored hive.
        /// </summary>
        private RegDomain _domain;

        /// <summary>
        /// Neither constructor sets this, so ValueExists(), ReadValue(), WriteValue(object) and
        /// DeleteValue() return false or null until ValueName is assigned.
        /// </summary>
        private string _valueName;

        /// <summary>
        /// Setter only, so callers can retarget the helper between calls but cannot read the stored
        /// path back.
        /// </summary>
        public string SubKey
        {
            set
            {
                _subKey = value;
            }
        }

        public RegDomain Domain
        {
            set
            {
                _domain = value;
            }
        }

        public string ValueName
        {
            set
            {
                _valueName = value;
            }
        }

        /// <summary>
        /// Defaults to a fixed path under the current-user hive.
        /// </summary>
        public RegistryHelper()
        {
            _subKey = "SOFTWARE\\Drarivo";
            _domain = RegDomain.CurrentUser;
        }

        /// <summary>
        /// Nothing is checked here; an empty or null subKey is accepted and only caught later by
        /// the guard at the top of each method.
        /// </summary>
        public RegistryHelper(string subKey, RegDomain regDomain)
        {
            _subKey = subKey;
            _domain = regDomain;
        }

        /// <summary>
        /// Ensures the stored path exists under the stored hive. CreateSubKey also creates any
        /// missing intermediate keys, so "A\\B\\C" is built when only "A" exists. The returned
        /// handle is not needed, so it is closed at once, and ?. skips the close if CreateSubKey
        /// returns null.
        /// </summary>
        public virtual void CreateKey()
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            if (!KeyExists())
            {
                registryKey.CreateSubKey(_subKey)?.Close();
            }
            registryKey.Close();
        }

        /// <summary>
        /// Same as CreateKey() but for the given path. KeyExists(subKey) checks under the stored
        /// hive, which matches the root opened here.
        /// </summary>
        public virtual void CreateKey(string subKey)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            if (!KeyExists(subKey))
            {
                registryKey.CreateSubKey(subKey)?.Close();
            }
            registryKey.Close();
        }

        /// <summary>
        /// Creates the stored path under another hive without changing _domain.
        /// </summary>
        public virtual void CreateKey(RegDomain regDomain)
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return;
            }
            RegistryKey registryKey = GetRootKey(regDomain);
            if (!KeyExists(regDomain))
            {
                registryKey.CreateSubKey(_subKey)?.Close();
            }
            registryKey.Close();
        }

        public virtual void CreateKey(string subKey, RegDomain regDomain)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return;
            }
            RegistryKey registryKey = GetRootKey(regDomain);
            if (!KeyExists(subKey, regDomain))
            {
                registryKey.CreateSubKey(subKey)?.Close();
            }
            registryKey.Close();
        }

        /// <summary>
        /// Existence is tested by trying to open the key read-only. OpenKey returns null for a
        /// missing key, and the using block disposes the handle when one was opened.
        /// </summary>
        public virtual bool KeyExists()
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return false;
            }
            using (RegistryKey obj = OpenKey(_subKey, _domain))
            {
                return obj != null;
            }
        }

        /// <summary>
        /// Checks the given path under the stored hive, not under a hive chosen by the caller.
        /// </summary>
        public virtual bool KeyExists(string subKey)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return false;
            }
            using (RegistryKey obj = OpenKey(subKey))
            {
                return obj != null;
            }
        }

        public virtual bool KeyExists(RegDomain regDomain)
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return false;
            }
            using (RegistryKey obj = OpenKey(_subKey, regDomain))
            {
                return obj != null;
            }
        }

        public virtual bool KeyExists(string subKey, RegDomain regDomain)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return false;
            }
            using (RegistryKey obj = OpenKey(subKey, regDomain))
            {
                return obj != null;
            }
        }

        /// <summary>
        /// Returns true only if the key existed and DeleteSubKeyTree succeeded; that call removes
        /// the key together with all its subkeys and values. A missing key also gives false, so
        /// callers cannot tell it apart from a failed delete.
        /// </summary>
        public virtual bool DeleteKey()
        {
            bool flag = false;
            if (_subKey == string.Empty || _subKey == null)
            {
                return false;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            if (KeyExists())
            {
                try
                {
                    // Throws on failure, for example when access is denied; the catch below turns
                    // that into false.
                    registryKey.DeleteSubKeyTree(_subKey);
                    flag = true;
                }
                catch
                {
                    flag = false;
                }
            }
            registryKey.Close();
            return flag;
        }

        /// <summary>
        /// Resolves the given path under the stored hive, both for the existence check and for the
        /// delete.
        /// </summary>
        public virtual bool DeleteKey(string subKey)
        {
            bool flag = false;
            if (subKey == string.Empty || subKey == null)
            {
                return false;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            if (KeyExists(subKey))
            {
                try
                {
                    registryKey.DeleteSubKeyTree(subKey);
                    flag = true;
                }
                catch
                {
                    flag = false;
                }
            }
            registryKey.Close();
            return flag;
        }

        /// <summary>
        /// Both path and hive come from the caller, so the stored fields are neither read nor
        /// changed.
        /// </summary>
        public virtual bool DeleteKey(string subKey, RegDomain regDomain)
        {
            bool flag = false;
            if (subKey == string.Empty || subKey == null)
            {
                return false;
            }
            RegistryKey registryKey = GetRootKey(regDomain);
            if (KeyExists(subKey, regDomain))
            {
                try
                {
                    registryKey.DeleteSubKeyTree(subKey);
                    flag = true;
                }
                catch
                {
                    flag = false;
                }
            }
            registryKey.Close();
            return flag;
        }

        /// <summary>
        /// Searches the value names of the stored key for _valueName. The match ignores case, as
        /// registry value names do, so "IndentSize" finds a value stored as "indentsize". A missing
        /// key or no match leaves result false.
        /// </summary>
        public virtual bool ValueExists()
        {
            bool result = default(bool);
            if (_valueName == string.Empty || _valueName == null)
            {
                return false;
            }
            if (KeyExists())
            {
                // KeyExists has just succeeded, so a handle is expected here. It is opened
                // read-only because only the names are listed.
                RegistryKey registryKey = OpenKey();
                string[] array = registryKey.GetValueNames();
                for (int i = 0; i < array.Length; i++)
                {
                    string value = array[i];
                    if (string.Compare(value, _valueName, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                registryKey.Close();
            }
            return result;
        }

        /// <summary>
        /// Same search with the name passed in, still in the stored key and hive.
        /// </summary>
        public virtual bool ValueExists(string name)
        {
            bool result = default(bool);
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (KeyExists())
            {
                RegistryKey registryKey = OpenKey();
                string[] array = registryKey.GetValueNames();
                for (int i = 0; i < array.Length; i++)
                {
                    string value = array[i];
                    if (string.Compare(value, name, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                registryKey.Close();
            }
            return result;
        }

        /// <summary>
        /// Looks under the given path in the stored hive. A null or empty subKey makes KeyExists
        /// return false, so the result is false.
        /// </summary>
        public virtual bool ValueExists(string name, string subKey)
        {
            bool result = default(bool);
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (KeyExists(subKey))
            {
                RegistryKey registryKey = OpenKey(subKey);
                string[] array = registryKey.GetValueNames();
                for (int i = 0; i < array.Length; i++)
                {
                    string value = array[i];
                    if (string.Compare(value, name, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                registryKey.Close();
            }
            return result;
        }

        /// <summary>
        /// Fully explicit form; ReadValue and DeleteValue with a hive rely on it before opening the
        /// key.
        /// </summary>
        public virtual bool ValueExists(string name, string subKey, RegDomain regDomain)
        {
            bool result = default(bool);
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (KeyExists(subKey, regDomain))
            {
                RegistryKey registryKey = OpenKey(subKey, regDomain);
                string[] array = registryKey.GetValueNames();
                for (int i = 0; i < array.Length; i++)
                {
                    string value = array[i];
                    if (string.Compare(value, name, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                registryKey.Close();
            }
            return result;
        }

        /// <summary>
        /// Writes content to _valueName in the stored key, creating the key first if it is missing.
        /// SetValue infers the registry type from content's runtime type, so an int becomes DWord
        /// and a string becomes String. Returns false when no value name is set, when the key
        /// cannot be opened for writing, or when SetValue throws.
        /// </summary>
        public virtual bool WriteValue(object content)
        {
            bool flag = false;
            if (_valueName == string.Empty || _valueName == null)
            {
                return false;
            }
            if (!KeyExists(_subKey))
            {
                CreateKey(_subKey);
            }
            // SetValue needs write access. If _subKey is empty, CreateKey did nothing and this
            // returns null, which the check below turns into false.
            RegistryKey registryKey = OpenKey(true);
            if (registryKey == null)
            {
                return false;
            }
            try
            {
                try
                {
                    registryKey.SetValue(_valueName, content);
                    flag = true;
                }
                catch
                {
                    flag = false;
                }
                return flag;
            }
            finally
            {
                // Closes the handle on both the success path and the caught-failure path, after
                // flag has been fixed as the return value.
                registryKey.Close();
            }
        }

        /// <summary>
        /// Like WriteValue(object), but the value name is passed in. A failed write is handed to
        /// ex.ToString() before returning false.
        /// </summary>
        public virtual bool WriteValue(string name, object content)
        {
            // The target key is still the stored path and hive; only the value name comes from the
            // caller.
            bool flag = false;
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (!KeyExists(_subKey))
            {
                CreateKey(_subKey);
            }
            RegistryKey registryKey = OpenKey(true);
            if (registryKey == null)
            {
                return false;
            }
            try
            {
                try
                {
                    registryKey.SetValue(name, content);
                    flag = true;
                }
                catch (System.Exception ex)
                {
                    ex.ToString();
                    flag = false;
                }
                return flag;
            }
            finally
            {
                registryKey.Close();
            }
        }

        /// <summary>
        /// An explicit kind lets callers force the stored type, such as QWord for a long or
        /// ExpandString for a path with environment variables. SetValue throws when content does
        /// not fit the kind, such as a string written as DWord, and that becomes false.
        /// </summary>
        public virtual bool WriteValue(string name, object content, RegValueKind regValueKind)
        {
            bool flag = false;
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (!KeyExists(_subKey))
            {
                CreateKey(_subKey);
            }
            RegistryKey registryKey = OpenKey(true);
            if (registryKey == null)
            {
                return false;
            }
            try
            {
                try
                {
                    // The RegValueKind is translated first, and kinds the mapper does not list are
                    // written as String.
                    registryKey.SetValue(name, content, ToRegistryValueKind(regValueKind));
                    flag = true;
                }
                catch
                {
                    flag = false;
                }
                return flag;
            }
            finally
            {
                registryKey.Close();
            }
        }

        /// <summary>
        /// Returns the stored value's data, or null. Null can mean no value name, no such value, or
        /// a key that could not be opened, and callers cannot tell these apart. GetValue expands
        /// environment variables in ExpandString data by default. Typical results are string, int
        /// for DWord, long for QWord, byte[] and string[].
        /// </summary>
        public virtual object ReadValue()
        {
            if (_valueName == string.Empty || _valueName == null)
            {
                return null;
            }
            if (ValueExists(_valueName))
            {
                // ValueExists opened and closed its own handle, so a fresh read-only handle is
                // needed to fetch the data.
                RegistryKey registryKey = OpenKey();
                if (registryKey != null)
                {
                    object value = registryKey.GetValue(_valueName);
                    registryKey.Close();
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the named value from the stored key in the stored hive.
        /// </summary>
        public virtual object ReadValue(string name)
        {
            if (name == string.Empty || name == null)
            {
                return null;
            }
            if (ValueExists(name))
            {
                RegistryKey registryKey = OpenKey();
                if (registryKey != null)
                {
                    object value = registryKey.GetValue(name);
                    registryKey.Close();
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks under the given path in the stored hive; the existence check and the read use the
        /// same root.
        /// </summary>
        public virtual object ReadValue(string name, string subKey)
        {
            if (name == string.Empty || name == null)
            {
                return null;
            }
            if (ValueExists(name, subKey))
            {
                RegistryKey registryKey = OpenKey(subKey);
                if (registryKey != null)
                {
                    object value = registryKey.GetValue(name);
                    registryKey.Close();
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Fully explicit read. Each argument is used directly, with no fallback to the stored
        /// fields.
        /// </summary>
        public virtual object ReadValue(string name, string subKey, RegDomain regDomain)
        {
            if (name == string.Empty || name == null)
            {
                return null;
            }
            if (ValueExists(name, subKey, regDomain))
            {
                RegistryKey registryKey = OpenKey(subKey, regDomain);
                if (registryKey != null)
                {
                    object value = registryKey.GetValue(name);
                    registryKey.Close();
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes _valueName from the stored key and returns true only when the value was found
        /// and DeleteValue succeeded. ValueExists checks with a read-only handle, so a second,
        /// writable handle is opened for the deletion.
        /// </summary>
        public virtual bool DeleteValue()
        {
            bool flag = false;
            RegistryKey registryKey;
            if (_valueName == string.Empty || _valueName == null)
            {
                return false;
            }
            if (ValueExists(_valueName))
            {
                registryKey = OpenKey(true);
                if (registryKey != null)
                {
                    try
                    {
                        // Can still throw, for example without write rights or if the value
                        // disappeared after the check; the catch reports that as false.
                        registryKey.DeleteValue(_valueName);
                        flag = true;
                    }
                    catch
                    {
                        flag = false;
                    }
                    finally
                    {
                        registryKey.Close();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Deletes the named value from the stored key and hive, using the same two-handle
        /// sequence.
        /// </summary>
        public virtual bool DeleteValue(string name)
        {
            bool flag = false;
            RegistryKey registryKey;
            if (name == string.Empty || name == null)
            {
                return false;
            }
            if (ValueExists(name))
            {
                registryKey = OpenKey(true);
                if (registryKey != null)
                {
                    try
                    {
                        registryKey.DeleteValue(name);
                        flag = true;
                    }
                    catch
                    {
                        flag = false;
                    }
                    finally
                    {
                        registryKey.Close();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Unlike the single-argument forms, this one also rejects an empty or null subKey up
        /// front. The path is still resolved under the stored hive.
        /// </summary>
        public virtual bool DeleteValue(string name, string subKey)
        {
            bool flag = false;
            RegistryKey registryKey;
            if (name == string.Empty || name == null || subKey == string.Empty || subKey == null)
            {
                return false;
            }
            if (ValueExists(name, subKey))
            {
                registryKey = OpenKey(subKey, true);
                if (registryKey != null)
                {
                    try
                    {
                        registryKey.DeleteValue(name);
                        flag = true;
                    }
                    catch
                    {
                        flag = false;
                    }
                    finally
                    {
                        registryKey.Close();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Fully explicit delete. The existence check and the writable open both use the given
        /// hive.
        /// </summary>
        public virtual bool DeleteValue(string name, string subKey, RegDomain regDomain)
        {
            bool flag = false;
            RegistryKey registryKey;
            if (name == string.Empty || name == null || subKey == string.Empty || subKey == null)
            {
                return false;
            }
            if (ValueExists(name, subKey, regDomain))
            {
                registryKey = OpenKey(subKey, regDomain, true);
                if (registryKey != null)
                {
                    try
                    {
                        registryKey.DeleteValue(name);
                        flag = true;
                    }
                    catch
                    {
                        flag = false;
                    }
                    finally
                    {
                        registryKey.Close();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Maps the RegDomain selector to the predefined .NET root key. Any value not listed, such
        /// as an integer cast to RegDomain outside its named members, falls back to LocalMachine
        /// instead of throwing.
        /// </summary>
        protected RegistryKey GetRootKey(RegDomain regDomain)
        {
            return regDomain switch
            {
                RegDomain.ClassesRoot => Registry.ClassesRoot, 
                RegDomain.CurrentUser => Registry.CurrentUser, 
                RegDomain.LocalMachine => Registry.LocalMachine, 
                RegDomain.User => Registry.Users, 
                RegDomain.CurrentConfig => Registry.CurrentConfig, 
                RegDomain.PerformanceData => Registry.PerformanceData, 
                _ => Registry.LocalMachine, 
            };
        }

        /// <summary>
        /// Maps each listed RegValueKind to the RegistryValueKind of the same name; unlisted values
        /// fall back to String.
        /// </summary>
        protected RegistryValueKind ToRegistryValueKind(RegValueKind regValueKind)
        {
            return regValueKind switch
            {
                RegValueKind.String => RegistryValueKind.String, 
                RegValueKind.ExpandString => RegistryValueKind.ExpandString, 
                RegValueKind.Binary => RegistryValueKind.Binary, 
                RegValueKind.DWord => RegistryValueKind.DWord, 
                RegValueKind.MultiString => RegistryValueKind.MultiString, 
                RegValueKind.QWord => RegistryValueKind.QWord, 
                RegValueKind.Unknown => RegistryValueKind.Unknown, 
                _ => RegistryValueKind.String, 
            };
        }

        /// <summary>
        /// Opens the stored path read-only under the stored hive. The root is closed right away,
        /// and the child from OpenSubKey is a separate handle that the caller must close. It is
        /// null when the path does not exist.
        /// </summary>
        protected virtual RegistryKey OpenKey()
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            RegistryKey result = registryKey.OpenSubKey(_subKey);
            registryKey.Close();
            return result;
        }

        /// <summary>
        /// Pass true for SetValue and DeleteValue; false behaves like OpenKey().
        /// </summary>
        protected virtual RegistryKey OpenKey(bool writable)
        {
            if (_subKey == string.Empty || _subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            RegistryKey result = registryKey.OpenSubKey(_subKey, writable);
            registryKey.Close();
            return result;
        }

        /// <summary>
        /// Given path, stored hive, read-only; ValueExists(name, subKey) and ReadValue(name,
        /// subKey) open keys through this.
        /// </summary>
        protected virtual RegistryKey OpenKey(string subKey)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            RegistryKey result = registryKey.OpenSubKey(subKey);
            registryKey.Close();
            return result;
        }

        /// <summary>
        /// Given path in the stored hive with chosen access; DeleteValue(name, subKey) uses it with
        /// true.
        /// </summary>
        protected virtual RegistryKey OpenKey(string subKey, bool writable)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(_domain);
            RegistryKey result = registryKey.OpenSubKey(subKey, writable);
            registryKey.Close();
            return result;
        }

        /// <summary>
        /// Given path and hive, read-only; KeyExists and the hive-taking read paths use it.
        /// </summary>
        protected virtual RegistryKey OpenKey(string subKey, RegDomain regDomain)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(regDomain);
            RegistryKey result = registryKey.OpenSubKey(subKey);
            registryKey.Close();
            return result;
        }

        /// <summary>
        /// Most explicit form: path, hive and access all come from the caller, as DeleteValue(name,
        /// subKey, regDomain) needs.
        /// </summary>
        protected virtual RegistryKey OpenKey(string subKey, RegDomain regDomain, bool writable)
        {
            if (subKey == string.Empty || subKey == null)
            {
                return null;
            }
            RegistryKey registryKey = GetRootKey(regDomain);
            RegistryKey result = registryKey.OpenSubKey(subKey, writable);
            registryKey.Close();
            return result;
        }
    }
}
