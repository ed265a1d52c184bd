/*
 * Stores two independently typed values behind get and set methods; the static constructor checks
 * the assembly's signing-token hash and the license, and both constructors call
 * Coordinator.Initialize first.
 */
using Licensing;
using ResourceStrings;
using Utilities;
using System.ComponentModel;
using System;
namespace Licensing3
{[LicenseProvider(typeof(DecryptingLicenseProvider))] class ValuePair<TValue1, TValue2>
{
/// <summary>
/// This runs once for each closed generic type, so every TValue pairing repeats the check.
/// </summary>
static ValuePair()
{
if (KeyChecker.ComputeHash(
System.Convert.ToBase64String(
    System.Reflection.Assembly.GetAssembly(typeof(ValuePair<,>)).
    GetName().GetPublicKeyToken()), "Ue")
!= @"P54/JgRWTpWUZfJMjDCAWG3hzDvXzc9x7cYPmfGBJWo=")
{
for (; ; )  KeyChecker.Halt(); 
}
// This throws LicenseException when the provider grants no license.
LicenseManager.Validate(typeof(ValuePair<,>));
} 
public ValuePair()
{
Coordinator.Initialize();
}
public ValuePair(TValue1 value1, TValue2 value2)
{
Coordinator.Initialize();
SetFirstValue(value1);
SetSecondValue(value2);
}
private TValue1 firstValue;
public void SetFirstValue(TValue1 value)
{
firstValue = value;
}
public TValue1 GetFirstValue()
{
return firstValue;
}
private TValue2 secondValue;
public void SetSecondValue(TValue2 value)
{
secondValue = value;
}
public TValue2 GetSecondValue()
{
return secondValue;
}
}
}
