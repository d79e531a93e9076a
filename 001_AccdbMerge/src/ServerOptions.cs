/*
 * Options holding a server kind, and SQL credentials: server, user name, password and a trusted
 * flag.
 */
using MssqlMerge;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using GarmeZo.Updates;
using System.Data.Common;
using System.Management;

class ServerOptions
{
	ServerKind serverKind;
}

class SqlCredentials
{
	public string Server;
	public string UserName;
	public string Password;
	public bool IsTrusted;
}
