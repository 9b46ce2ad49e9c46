// The code names 028's LorroVo.Utils as W3.Utils; Group is the host's group of placements, not the regex group.
global using W3 = LorroVo;
global using Group = Quadato.DorvaLix.DataModel.Graphics.Group;
