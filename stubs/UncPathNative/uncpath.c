/* Stand-in for the Windows calls that 005 Quadato.FileServer.Client's UncPath imports
   (Shlwapi.dll PathIsUNC, mpr.dll WNetGetConnection), mapped in by Mono's dllmap in
   Quadato.FileServer.Client.dll.config. Build: cc -shared -fPIC -o libuncpath.so uncpath.c
   Strings come as Mono marshals LPTStr here (UTF-8); a UTF-16 "\\" is taken as well. */

/* true for a path that starts with two backslashes */
int PathIsUNC(const char *path)
{
    return path != 0 && path[0] == '\\' && (path[1] == '\\' || (path[1] == 0 && path[2] == '\\'));
}

/* this machine has no mapped network drives: ERROR_NOT_CONNECTED, the buffer stays as it is */
int WNetGetConnection(const char *localName, char *remoteName, int *length)
{
    return 2250;
}
