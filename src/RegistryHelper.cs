using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace GalvoNex.DotNetExtensions {
    /// <summary>
    /// Provides the infrastructure for working with the Windows registry in order
    /// to manage collections of key/value pairs in this system and store
    /// information in different sections.
    /// </summary>
    public static class RegistryHelper {
        /// <summary>
        /// Determines the section where the specified key is to be stored.
        /// </summary>
        /// <param name="rootName">Name of the root node.</param>
        public static RegistryKey? FindRootNode(string rootName) {
            // Matching ignores case, and both the short and the long hive names are accepted. Any
            // other name gives null, which callers either assert against or skip.
            switch (rootName.ToUpper()) {
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKU":
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKCC":
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Determines whether node has a sub node of the specified name.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static bool HasSubNode(this RegistryKey node, string name) {
            // The key is opened only to test that it exists, and the handle is closed at once.
            var subNode = node.OpenSubKey(name);
            if (subNode != null) subNode.Close();
            return subNode != null;
        }

        /// <summary>
        /// Gets the node or value which is identified by the path relative to baseKey.
        /// </summary>
        /// <param name="node">The base node where the path is relative to.</param>
        /// <param name="path">The path relative to the base key to get a node or a value.</param>
        /// <param name="writable">
        /// Specifies whether writing to the nodes are intended. 
        /// <c>true</c>, if writing to the nodes is required. 
        /// Calls to this are more expensive.
        /// <c>false</c>, if only reading accesses should be made.
        /// </param>
        /// <returns>
        /// The result can either be a RegistryKey if the path leads to an existing node or a value,
        /// or <c>null</c> if neither node nor value exist under this path.
        /// </returns>
        public static object? GetNodeOrValue(RegistryKey node, string? path = null, bool writable = false) {
            // A null or empty path addresses the (Default) value of the node. Otherwise the path
            // is split at the first backslash and handled recursively: "a\b\c" opens "a", then
            // "b", then looks up "c".
            if (string.IsNullOrEmpty(path)) {
                // (Default) value of this node
                return node.GetValue(null);
            } else {
                var slashIndex = path.IndexOf('\\');
                if (slashIndex != -1) {
                    // Go to sub node
                    var part = path.Substring(0, slashIndex);
                    var subNode = node.OpenSubKey(part, writable);
                    if (subNode == null)
                        // Asked for a sub node which does not exist. Therefore a value can't exist either.
                        return null;
                    var rest = path.Substring(slashIndex + 1, path.Length - slashIndex - 1);
                    // The result is taken before subNode is closed. A RegistryKey that is returned
                    // is owned by the caller, who must close it.
                    var result = GetNodeOrValue(subNode, rest, writable);
                    subNode.Close();
                    return result;
                } else {
                    // Node or Value in this node
                    object? result = node.OpenSubKey(path, writable);
                    if (result == null)
                        result = node.GetValue(path);
                    return result;
                }
            }
        }

        /// <summary>
        /// The first segment is the hive name and the remainder is relative to it. For example,
        /// "HKCU\Software\X" gives the root CurrentUser and the rest "Software\X".
        /// </summary>
        public static object? GetNodeOrValue(string absolutePath, bool writable = false) {
            var parts = absolutePath.Split('\\');
            Assertions.Assert(parts.Length >= 2, "Path contains at least 2 parts");
            var root = FindRootNode(parts[0]);
            Assertions.Assert(root != null, "Root node identified");
            // Skips the hive name plus one separator character.
            var rest = Strings.Rest(absolutePath, parts[0].Length + 1);
            return GetNodeOrValue(root, rest, writable);
        }

        /// <summary>
        /// Enumerates every value name of the node and compares them with default string equality.
        /// </summary>
        public static bool ValueExists(this RegistryKey node, string valueName) {
            return node.GetValueNames().Contains(valueName);
        }

        /// <summary>
        /// Puts/writes the given value under path relative to the base key node.
        /// </summary>
        /// <param name="node">The node where path is relative to.</param>
        /// <param name="path">Path to sub key or an unnamed value which should be written.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="createNonExistingSubKeys">
        /// If <c>true</c>, sub nodes which are mentioned in the path and which don't exist will be created.
        /// If <c>false</c>, a FileNotFoundException will be thrown when attempting to access non-existing sub nodes.
        /// </param>
        /// <exception cref="FileNotFoundException">
        /// If createNonExistingSubNodes is false.
        /// </exception>
        public static void PutValue(RegistryKey node, string? path, object? value, bool createNonExistingSubKeys = true) {
            // A null or empty path writes the (Default) value. The last segment is always a value
            // name and never a key, so "a\b" writes value "b" under key "a".
            if (string.IsNullOrEmpty(path)) {
                // (Default) value of this node
                node.SetValue(null, value);
            } else {
                var slashIndex = path.IndexOf('\\');
                if (slashIndex != -1) {
                    // Go to sub node
                    var part = path.Substring(0, slashIndex);
                    // Intermediate keys are opened writable because the final SetValue needs write
                    // access.
                    var subNode = node.OpenSubKey(part, true);
                    if (subNode == null) {
                        if (createNonExistingSubKeys) {
                            subNode = node.CreateSubKey(part);
                        } else {
                            var message = Translator.T("The subkey '{0}' in path \"{1}\" of node '{2}' doesn't exist", part, path, node);
                            throw new FileNotFoundException(message);
                        }
                    }
                    var rest = path.Substring(slashIndex + 1, path.Length - slashIndex - 1);
                    PutValue(subNode, rest, value, createNonExistingSubKeys);
                    subNode.Close();
                } else {
                    // Node or Value in this node
                    node.SetValue(path, value);
                }
            }
        }

        /// <summary>
        /// Puts/writes the given value under an absolute path.
        /// </summary>
        /// <param name="absolutePath">Path to sub key or an unnamed value which should be written.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="createNonExistingSubKeys">
        /// If <c>true</c>, sub nodes which are mentioned in the path and which don't exist will be created.
        /// If <c>false</c>, a FileNotFoundException will be thrown when attempting to access non-existing sub nodes.
        /// </param>
        /// <exception cref="FileNotFoundException">
        /// If createNonExistingSubNodes is false.
        /// </exception>
        public static void PutValue(string absolutePath, object? value, bool createNonExistingSubKeys = true) {
            // With no backslash in the path, rest is empty and the (Default) value of the hive
            // root is written.
            var parts = absolutePath.Split('\\');
            var root = FindRootNode(parts[0]);
            Assertions.Assert(root != null, Translator.T("Root node identified"));
            var rest = Strings.Rest(absolutePath, parts[0].Length + 1);
            PutValue(root, rest, value, createNonExistingSubKeys);
        }

        /// <summary>
        /// Deletes the node and all its sub nodes.
        /// </summary>
        /// <param name="node">The node.</param>
        public static void Delete(this RegistryKey node) {
            // node.Name is the full path, for example "HKEY_CURRENT_USER\Software\X". It is split
            // at the last backslash into the parent "HKEY_CURRENT_USER\Software" and the child "X";
            // a forward slash belongs to the name.
            var name = node.Name;
            var slashIndex = name.LastIndexOf('\\');
            var parent = name.Left(slashIndex);
            var subNodeName = name.Rest(slashIndex + 1);
            // The parent is reopened writable because DeleteSubKeyTree needs write access on the
            // parent. A parent that is a bare hive name is the hive root itself.
            var parentNode = parent.Contains("\\") ? (RegistryKey?)GetNodeOrValue(parent, true) : FindRootNode(parent);
            Assertions.Assert(parentNode != null, "Parent found");
            // The node is closed here, so the caller must not use it after this call.
            node.Close();
            parentNode.DeleteSubKeyTree(subNodeName);
            parentNode.Close();
        }

        /// <summary>
        /// Deletes a node or a value ABSOLUTELY.
        /// </summary>
        /// <param name="absolutePath">Path to the node or value.</param>
        /// <returns>Returns whether a node or value was found to delete.</returns>
        public static bool Delete(string absolutePath) {
            // Returns false when the path has no hive segment, names an unknown hive, or matches
            // nothing. A matching key is deleted with its whole tree; otherwise the last segment
            // is treated as a value name under its parent.
            var result = false;
            var parts = absolutePath.Split('\\');
            if (parts.Length >= 2) {
                var root = FindRootNode(parts[0]);
                if (root != null) {
                    var rest = Strings.Rest(absolutePath, parts[0].Length + 1);
                    // Opened read-only only as a test; Delete(node) reopens the parent writable.
                    var node = root.OpenSubKey(rest);
                    if (node != null) {
                        Delete(node);
                        result = true;
                    } else {
                        var slashIndex = rest.LastIndexOf('\\');
                        var parent = rest.Left(Math.Max(slashIndex, 0));
                        var valueName = rest.Rest(slashIndex + 1);
                        // With no backslash after the hive, the parent is empty and the value
                        // lives directly in the hive root.
                        if (parent.IsVisible())
                            node = root.OpenSubKey(parent, true);
                        else
                            node = root;
                        if (node != null && ValueExists(node, valueName)) {
                            node.DeleteValue(valueName);
                            result = true;
                        }
                        // Only a key opened here is closed; the static hive root is left open.
                        if (parent.IsVisible())
                            node?.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The class name comes from the (Default) value of the extension. If there is none, it is
        /// derived by dropping the first character and written back, so ".abc" becomes "abcfile".
        /// The extension must therefore include its leading dot. The title goes to shell\verb and
        /// the command line to shell\verb\command, both as (Default) values under
        /// HKEY_CLASSES_ROOT.
        /// </summary>
        public static void RegisterCommandForExtension(string extension, string verb, string title, string command) {
            var extKey = Registry.ClassesRoot.CreateSubKey(extension);
            var type = (string?)extKey.GetValue(null);
            if (type == null) {
                type = extension.Substring(1) + "file";
                extKey.SetValue(null, type);
            }
            var typeKey = Registry.ClassesRoot.CreateSubKey(type);
            var shellKey = typeKey.CreateSubKey("shell");
            var verbKey = shellKey.CreateSubKey(verb);
            verbKey.SetValue(null, title);
            var commandKey = verbKey.CreateSubKey("command");
            commandKey.SetValue(null, command);
            commandKey.Close();
            verbKey.Close();
            shellKey.Close();
            typeKey.Close();
            extKey.Close();
        }

        public static void UnregisterCommandForExtension(string extension, string verb) {
            var extKey = (RegistryKey?)GetNodeOrValue(Registry.ClassesRoot, extension);
            if (extKey != null) {
                var type = (string?)extKey.GetValue(null);
                var typeKey = (RegistryKey?)GetNodeOrValue(Registry.ClassesRoot, type, true);
                if (typeKey != null) {
                    var shellKey = typeKey.OpenSubKey("shell", true);
                    if (shellKey != null) {
                        if (HasSubNode(shellKey, verb)) {
                            shellKey.DeleteSubKeyTree(verb);
                        }
                        shellKey.Close();
                    }
                    typeKey.Close();
                }
                extKey.Close();
            }
        }

        /// <summary>
        /// Works like RegisterCommandForExtension, but rootKey is used directly as the subkey of
        /// HKEY_CLASSES_ROOT, with no lookup from extension to class.
        /// </summary>
        public static void RegisterCommand(string rootKey, string verb, string title, string command) {
            var root = Registry.ClassesRoot.CreateSubKey(rootKey);
            var shellKey = root.CreateSubKey("shell");
            var verbKey = shellKey.CreateSubKey(verb);
            verbKey.SetValue(null, title);
            var commandKey = verbKey.CreateSubKey("command");
            commandKey.SetValue(null, command);
            commandKey.Close();
            verbKey.Close();
            shellKey.Close();
            root.Close();
        }

        /// <summary>
        /// A missing root, shell key or verb is skipped without error, so calling this twice is
        /// harmless.
        /// </summary>
        public static void UnregisterCommand(string rootKey, string verb) {
            var root = Registry.ClassesRoot.OpenSubKey(rootKey, true);
            if (root != null) {
                var shellKey = root.OpenSubKey("shell", true);
                if (shellKey != null) {
                    if (HasSubNode(shellKey, verb)) {
                        shellKey.DeleteSubKeyTree(verb);
                    }
                    shellKey.Close();
                }
                root.Close();
            }
        }

        /// <summary>
        /// Path.Combine joins with a backslash, the same separator the registry paths use, so the
        /// result can be passed to the absolute-path overloads.
        /// </summary>
        public static string ApplicationNodePath {
            get {
                return Path.Combine(@"HKEY_CURRENT_USER\Software", "DorviVik", "Multimedia Xpert");
            }
        }

    }
}
