// The names under which the part's files call the native helpers that stand in this library as
// Win32Native, CommNative.NativeSerialApi and DeviceInstaller.
global using Win322 = DrateNix.nrCommLib.Win32Native;
global using Ie = CommNative;
global using Win32DeviceInfo = DrateNix.nrCommLib.DeviceInstaller;
