// The host API under the short name Services/PlatformService.cs imports it by.
global using EplApi = Quadato.DorvaLix;
