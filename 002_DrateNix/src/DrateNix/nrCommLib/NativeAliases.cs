// The names under which the part's files call the native helpers that stand in this library as
// Win32Native, CommNative.NativeSerialApi and DeviceInstaller.
global using Ie = CommNative;
