using Microsoft.Win32;
using System;
using System.IO;
using Xunit;

namespace GalvoNex.DotNetExtensions.Tests {
    public class RegistryHelperTests : IDisposable {
        const string Base = @"HKCU\Software\GalvoNexTests";

        public void Dispose() {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\GalvoNexTests", false);
            Registry.ClassesRoot.DeleteSubKeyTree(".gnxtest", false);
            Registry.ClassesRoot.DeleteSubKeyTree("gnxtestfile", false);
            Registry.ClassesRoot.DeleteSubKeyTree("GnxTestClass", false);
        }

        [Fact]
        public void GetNodeOrValueReadsRelativeAndAbsolutePaths() {
            RegistryHelper.PutValue(Base + @"\Read\Sub\v", "x");
            var key = (RegistryKey)RegistryHelper.GetNodeOrValue(Registry.CurrentUser, @"Software\GalvoNexTests\Read")!;
            Assert.True(key.HasSubNode("Sub"));
            Assert.False(key.ValueExists("v"));
            Assert.Equal("x", RegistryHelper.GetNodeOrValue(key, @"Sub\v"));
            key.Close();
            Assert.Equal("x", RegistryHelper.GetNodeOrValue(@"hkey_current_user\Software\GalvoNexTests\Read\Sub\v"));
            var sub = Assert.IsAssignableFrom<RegistryKey>(RegistryHelper.GetNodeOrValue(Base + @"\Read\Sub"));
            Assert.True(sub.ValueExists("v"));
            sub.Close();
            Assert.Null(RegistryHelper.GetNodeOrValue(Base + @"\Read\Sub\none"));
            Assert.Null(RegistryHelper.GetNodeOrValue(Base + @"\Read\None\v"));
        }

        [Fact]
        public void AbsolutePathNeedsAKnownHive() {
            Assert.Same(Registry.LocalMachine, RegistryHelper.FindRootNode("hklm"));
            Assert.Same(Registry.ClassesRoot, RegistryHelper.FindRootNode("HKEY_CLASSES_ROOT"));
            Assert.Null(RegistryHelper.FindRootNode("HKXX"));
            Assert.Throws<InvalidOperationException>(() => RegistryHelper.GetNodeOrValue("HKCU"));
            Assert.Throws<InvalidOperationException>(() => RegistryHelper.GetNodeOrValue(@"HKXX\Software"));
        }

        [Fact]
        public void PutValueCreatesMissingKeysOnlyWhenAsked() {
            RegistryHelper.PutValue(Base + @"\Write\A\B\n", 5);
            Assert.Equal(5, RegistryHelper.GetNodeOrValue(Base + @"\Write\A\B\n"));
            var ex = Assert.Throws<FileNotFoundException>(() => RegistryHelper.PutValue(Base + @"\Write\Missing\n", 1, false));
            Assert.Contains("'Missing'", ex.Message);
            Assert.Null(RegistryHelper.GetNodeOrValue(Base + @"\Write\Missing"));
        }

        [Fact]
        public void DeleteRemovesAValueAndReportsWhatItFound() {
            RegistryHelper.PutValue(Base + @"\Delete\v", "x");
            Assert.True(RegistryHelper.Delete(Base + @"\Delete\v"));
            Assert.Null(RegistryHelper.GetNodeOrValue(Base + @"\Delete\v"));
            Assert.False(RegistryHelper.Delete(Base + @"\Delete\v"));
            Assert.False(RegistryHelper.Delete("GalvoNexTests"));
            Assert.False(RegistryHelper.Delete(@"HKXX\Software\GalvoNexTests"));
            RegistryHelper.PutValue(@"HKCR\.gnxtest\v", "x");
            Assert.True(RegistryHelper.Delete(@"HKCR\.gnxtest"));
            Assert.Null(RegistryHelper.GetNodeOrValue(@"HKCR\.gnxtest"));
        }

        [Fact]
        public void RegisterCommandForExtensionWritesTheVerbOfItsClass() {
            RegistryHelper.RegisterCommandForExtension(".gnxtest", "open", "Open it", "gnx \"%1\"");
            Assert.Equal("gnxtestfile", RegistryHelper.GetNodeOrValue(@"HKCR\.gnxtest\"));
            Assert.Equal("Open it", RegistryHelper.GetNodeOrValue(@"HKCR\gnxtestfile\shell\open\"));
            Assert.Equal("gnx \"%1\"", RegistryHelper.GetNodeOrValue(@"HKCR\gnxtestfile\shell\open\command\"));
            RegistryHelper.UnregisterCommandForExtension(".gnxtest", "open");
            Assert.Null(RegistryHelper.GetNodeOrValue(@"HKCR\gnxtestfile\shell\open"));
        }

        [Fact]
        public void RegisterCommandWritesTheVerbOfTheClassKey() {
            RegistryHelper.RegisterCommand("GnxTestClass", "edit", "Edit it", "gnx -e");
            Assert.Equal("Edit it", RegistryHelper.GetNodeOrValue(@"HKCR\GnxTestClass\shell\edit\"));
            Assert.Equal("gnx -e", RegistryHelper.GetNodeOrValue(@"HKCR\GnxTestClass\shell\edit\command\"));
            RegistryHelper.UnregisterCommand("GnxTestClass", "edit");
            RegistryHelper.UnregisterCommand("GnxTestClass", "edit");
            Assert.Null(RegistryHelper.GetNodeOrValue(@"HKCR\GnxTestClass\shell\edit"));
        }
    }
}
