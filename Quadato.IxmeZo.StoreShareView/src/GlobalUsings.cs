// The host API's alias the files use.
global using EplApi = Quadato.DorvaLix;
