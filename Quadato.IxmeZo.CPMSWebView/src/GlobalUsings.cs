// The code names 028's LorroVo.Utils as W3.Utils.
global using W3 = LorroVo;
