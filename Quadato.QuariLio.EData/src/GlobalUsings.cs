// The code names 028's LorroVo.Utils as W3.Utils and the host's Base namespace as EplApi.Base.
global using W3 = LorroVo;
global using EplApi = Quadato.DorvaLix;
