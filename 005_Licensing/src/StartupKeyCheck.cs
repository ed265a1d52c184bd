/*
 * Holds the first use of StartupKeyCheck forever unless a hash of its assembly's public key token
 * matches a stored value.
 */
using System;
using System.Reflection;

internal class StartupKeyCheck
{
	static StartupKeyCheck()
	{
                        
        if(KeyChecker.Hash(Convert.ToBase64String(typeof(StartupKeyCheck).Assembly.GetName().GetPublicKeyToken()),@"De") != 
            @"1mR2BP4Hqpiv2KAEZqmNDsoDhWSsjViOuGROd0lXXNk=")
        {
            while(true) KeyChecker.Stall();
        }
    }
}
