/*
 * Supplies localized display strings for twenty languages: open and edit captions, file type
 * descriptions, and folder or category labels. Each language is stored under a Windows locale id
 * string such as "1031". A caller normally folds an arbitrary locale id through sQuadatoLanguage,
 * which maps regional variants onto a table language or falls back to "1033". The caller then
 * passes that result to sTranslate or sExternalDescriptions to fetch text by lookup key. All
 * tables are static, built once on first use of the class, and no method here writes to them
 * afterwards. Further lookups turn ids into culture names, either from a fixed list or from
 * runtime culture data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quadato.Installer.Configurations
{
    /// <summary>
    /// Holds one default id and three dictionaries, all built by static field initializers that run
    /// in textual order before the first member of the class is used. The collection initializers
    /// call Add for every pair. A repeated key in any table, including two EnumNames constants that
    /// share one string value, or a null key, throws during type initialization. From then on every
    /// access to the class fails with TypeInitializationException. A lookup key added to one
    /// language table but not another makes sTranslate return null for the language that lacks it,
    /// so a new key belongs in all twenty tables.
    /// </summary>
    static class LanguageTables
    {
        //das ist die Sprache, die benutzt werden soll, wenn beim Open/Übersetzen etwas unbekannt sein sollte
        static string m_DefaultLanguage = "1033";
        //hier sind die unterstützten Sprachen mit ihren Übersetzungen
        static Dictionary<string, Dictionary<string, string>> m_ExternalDescriptions
            = new Dictionary<string, Dictionary<string, string>>
            {
                {"1028", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "以 CSV 格式打開"},{EnumNames.FileDescription.ELK_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ELL_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ELP_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ELR_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ELS_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ELT_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ELX_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ELKX_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZW2_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ZW3_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZW4_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZW5_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ZW6_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZW7_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZW8_Open , "用 QUADATO 開啟"}
                    ,{EnumNames.FileDescription.ZW9_Open , "用 QUADATO 開啟"},{EnumNames.FileDescription.ZWA_Open , "用 QUADATO 開啟"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO 記錄資料庫"},{EnumNames.FileDescription.ELK_Prog, "QUADATO 專案"},{EnumNames.FileDescription.ELL_Prog, "具有變更追蹤的 QUADATO 專案"}
                    ,{EnumNames.FileDescription.ELP_Prog, "已包裝 QUADATO 專案"}, {EnumNames.FileDescription.ELR_Prog, "已完成 QUADATO 專案"}, {EnumNames.FileDescription.ELS_Prog, "已鎖定導出 QUADATO 專案"}
                    ,{EnumNames.FileDescription.ELT_Prog, "臨時 QUADATO 參考專案"},{EnumNames.FileDescription.ELX_Prog, "已鎖定導出、已包裝 QUADATO 專案"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO 資料備份：專案"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO 資料備份：符號"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO 資料備份：模板"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO 資料備份：表格"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO 資料備份：巨集"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO 資料備份：零件"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO 資料備份：字典"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO 資料備份： 配置資料"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO 資料備份: 基本專案"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO 資料備份：輪廓"}

                    ,{EnumNames.FileType.Projects, "專案"}, {EnumNames.FileType.Forms, "表格"}, {EnumNames.FileType.Templates, "模板"}, {EnumNames.FileType.Symbols, "符號"}
                    ,{EnumNames.FileType.Administration, "管理"}, {EnumNames.FileType.Macros, "巨集"}, {EnumNames.FileType.Revisions, "修訂"}
                    ,{EnumNames.FileType.PlotFrames, "圖框"}, {"Function definition", "功能定義"}, {EnumNames.FileType.Translation, "翻譯"}
                    ,{EnumNames.FileType.Images, "圖像"}, {EnumNames.FileType.Parts, "零件"}, {EnumNames.FileType.Documents, "文件"}
                    ,{EnumNames.FileType.Scripts, "腳本"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "配置"}
                    ,{EnumNames.FileType.SymbolMacros, "符號巨集"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "機械模型"}, {EnumNames.FileType.Outlines, "輪廓"}
                    }
                }
                ,{"1029", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Otevřít jako CSV"},{EnumNames.FileDescription.ELK_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ELP_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ELR_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ELT_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ELX_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Otevřít pomocí QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Otevřít pomocí QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Otevřít pomocí QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Projekt QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Prog, "Projekt QUADATO se správou revizí"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Zabalený projekt QUADATO"}, {EnumNames.FileDescription.ELR_Prog, "Dokončený projekt QUADATO"}, {EnumNames.FileDescription.ELS_Prog, "Odevzdaný projekt QUADATO"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Dočasný referenční projekt QUADATO"},{EnumNames.FileDescription.ELX_Prog, "Odevzdaný, zabalený projekt QUADATO"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Zálohování dat QUADATO: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "Zálohování dat QUADATO: Knihovny symbolů"}, {EnumNames.FileDescription.ZW3_Prog, "Zálohování dat QUADATO: Normy"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Zálohování dat QUADATO: Formuláře"}, {EnumNames.FileDescription.ZW5_Prog, "Zálohování dat QUADATO: Makra"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Zálohování dat QUADATO: Data artiklů"}, {EnumNames.FileDescription.ZW7_Prog, "Zálohování dat QUADATO: Slovníky"}, {EnumNames.FileDescription.ZW8_Prog, "Zálohování dat QUADATO: Data konfigurace"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Zálohování dat QUADATO: Základní projekt"}, {EnumNames.FileDescription.ZWA_Prog, "Zálohování dat QUADATO: Obrysy"}

                    ,{EnumNames.FileType.Projects, "Projekty"}, {EnumNames.FileType.Forms, "Formuláře"}, {EnumNames.FileType.Templates, "Šablony"}, {EnumNames.FileType.Symbols, "Symboly"}
                    ,{EnumNames.FileType.Administration, "Správa"}, {EnumNames.FileType.Macros, "Makra"}, {EnumNames.FileType.Revisions, "Revize"}
                    ,{EnumNames.FileType.PlotFrames, "Rámečky"}, {"Function definition", "Definice funkce"}, {EnumNames.FileType.Translation, "Překlad"}
                    ,{EnumNames.FileType.Images, "Obrázky"}, {EnumNames.FileType.Parts, "Artikl"}, {EnumNames.FileType.Documents, "Dokumenty"}
                    ,{EnumNames.FileType.Scripts, "Skripty"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schémata"}
                    ,{EnumNames.FileType.SymbolMacros, "Makra symbolů"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanické modely"}, {EnumNames.FileType.Outlines, "Obrysy"}
                    }
                }
                ,{"1030", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Åbn som CSV"},{EnumNames.FileDescription.ELK_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ELP_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ELR_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ELT_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ELX_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Åbn med QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Åbn med QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Åbn med QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO-projekt"},{EnumNames.FileDescription.ELL_Prog, "QUADATO-projekt med revisionsstyring"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Pakket QUADATO-projekt"}, {EnumNames.FileDescription.ELR_Prog, "Afsluttet QUADATO-projekt"}, {EnumNames.FileDescription.ELS_Prog, "Gemt og skrivebeskyttet QUADATO-projekt"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Midlertidigt QUADATO-referenceprojekt"},{EnumNames.FileDescription.ELX_Prog, "Gemt, skrivebeskyttet og pakket QUADATO-projekt"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO Datasikkerhedskopiering: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO Datasikkerhedskopiering: Symbolbiblioteker"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO Datasikkerhedskopiering: Plotrammer"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO Datasikkerhedskopiering: Formularer"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO Datasikkerhedskopiering: Makroer"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO Datasikkerhedskopiering: Artikeldata"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO Datasikkerhedskopiering: Ordbøger"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO Datasikkerhedskopiering: Konfigurationsdata"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO sikkerhedskopiering: Basisprojekt"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO sikkerhedskopiering: Konturer"}

                    ,{EnumNames.FileType.Projects, "Projekter"}, {EnumNames.FileType.Forms, "Formularer"}, {EnumNames.FileType.Templates, "Skabeloner"}, {EnumNames.FileType.Symbols, "Symboler"}
                    ,{EnumNames.FileType.Administration, "Administration"}, {EnumNames.FileType.Macros, "Makroer"}, {EnumNames.FileType.Revisions, "Revisioner"}
                    ,{EnumNames.FileType.PlotFrames, "Plotrammer"}, {"Function definition", "Funktionsdefinition"}, {EnumNames.FileType.Translation, "Oversættelse"}
                    ,{EnumNames.FileType.Images, "Billeder"}, {EnumNames.FileType.Parts, "Artikler"}, {EnumNames.FileType.Documents, "Dokumenter"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Skemaer"}
                    ,{EnumNames.FileType.SymbolMacros, "Symbolmakroer"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mekanikmodeller"}, {EnumNames.FileType.Outlines, "Konturer"}
                    }
                }
                ,{"1031", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Öffnen als CSV"},{EnumNames.FileDescription.ELK_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ELP_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ELR_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ELT_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ELX_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Editieren mit QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Öffnen mit QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Öffnen mit QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Öffnen mit QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO-Projekt"},{EnumNames.FileDescription.ELL_Prog, "QUADATO-Projekt mit Revisionsverfolgung"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Gepacktes QUADATO-Projekt"}, {EnumNames.FileDescription.ELR_Prog, "Abgeschlossenes QUADATO-Projekt"}, {EnumNames.FileDescription.ELS_Prog, "Ausgelagertes QUADATO-Projekt"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Temporäres QUADATO-Referenzprojekt"},{EnumNames.FileDescription.ELX_Prog, "Ausgelagertes, gepacktes QUADATO-Projekt"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault Projekt"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO Datensicherung: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO Datensicherung: Symbolbibliotheken"}
                    ,{EnumNames.FileDescription.ZW3_Prog, "QUADATO Datensicherung: Normblätter"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO Datensicherung: Formulare"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO Datensicherung: Makros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO Datensicherung: Artikeldaten"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO Datensicherung: Wörterbücher"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO Datensicherung: Konfigurationsdaten"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO Datensicherung: Basisprojekt"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO Datensicherung: Konturen"}

                    ,{EnumNames.FileType.Projects, "Projekte"}, {EnumNames.FileType.Forms, "Formulare"}, {EnumNames.FileType.Templates, "Vorlagen"}, {EnumNames.FileType.Symbols, "Symbole"}
                    ,{EnumNames.FileType.Administration, "Verwaltung"}, {EnumNames.FileType.Macros, "Makros"}, {EnumNames.FileType.Revisions, "Revisionen"}
                    ,{EnumNames.FileType.PlotFrames, "Normblätter"}, {"Function definition", "Funktionsdefinition"}, {EnumNames.FileType.Translation, "Übersetzung"}
                    ,{EnumNames.FileType.Images, "Bilder"}, {EnumNames.FileType.Parts, "Artikel"}, {EnumNames.FileType.Documents, "Dokumente"}
                    ,{EnumNames.FileType.Scripts, "Skripte"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schemata"}
                    ,{EnumNames.FileType.SymbolMacros, "Symbolmakros"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanikmodelle"}, {EnumNames.FileType.Outlines, "Konturen"}
                    }
                }
                ,{"1033", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Open as CSV"},{EnumNames.FileDescription.ELK_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELP_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELR_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELT_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELX_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Open with QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO project"},{EnumNames.FileDescription.ELL_Prog, "QUADATO project with revision tracking"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Zipped QUADATO project"}, {EnumNames.FileDescription.ELR_Prog, "Completed QUADATO project"}, {EnumNames.FileDescription.ELS_Prog, "Filed-off QUADATO project"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Temporary QUADATO reference project"},{EnumNames.FileDescription.ELX_Prog, "Filed-off, zipped QUADATO project"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO backup: Project"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO backup: Symbols"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO backup: Standard sheets"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO backup: Forms"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO backup: Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO backup: Parts"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO backup: Dictionaries"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO backup: Configuration data"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO data backup: Basic project"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO data backup: Outlines"}

                    ,{EnumNames.FileType.Projects, "Projects"}, {EnumNames.FileType.Forms, "Forms"}, {EnumNames.FileType.Templates, "Templates"}, {EnumNames.FileType.Symbols, "Symbols"}
                    ,{EnumNames.FileType.Administration, "Administration"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Revisions"}
                    ,{EnumNames.FileType.PlotFrames, "PlotFrames"}, {"Function definition", "Function definition"}, {EnumNames.FileType.Translation, "Translation"}
                    ,{EnumNames.FileType.Images, "Images"}, {EnumNames.FileType.Parts, "Parts"}, {EnumNames.FileType.Documents, "Documents"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schemes"}
                    ,{EnumNames.FileType.SymbolMacros, "SymbolMacros"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanical models"}, {EnumNames.FileType.Outlines, "Outlines"}
                    }
                }
                ,{"1034", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Abrir como CSV"},{EnumNames.FileDescription.ELK_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ELP_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ELR_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ELT_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ELX_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Abrir con QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Abrir con QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Abrir con QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Proyecto QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Proyecto QUADATO con gestión de revisión"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Proyecto QUADATO empaquetado"}, {EnumNames.FileDescription.ELR_Prog, "Proyecto QUADATO cerrado"}, {EnumNames.FileDescription.ELS_Prog, "Proyecto QUADATO extraído"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Proyecto de referencia QUADATO temporal"},{EnumNames.FileDescription.ELX_Prog, "Proyecto QUADATO extraído, empaquetado"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Copia de datos de seguridad de QUADATO: Proyecto"}, {EnumNames.FileDescription.ZW2_Prog, "Copia de datos de seguridad de QUADATO: Bibliotecas de símbolos"}, {EnumNames.FileDescription.ZW3_Prog, "Copia de datos de seguridad de QUADATO: Cajetines"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Copia de datos de seguridad de QUADATO: Formularios"}, {EnumNames.FileDescription.ZW5_Prog, "Copia de datos de seguridad de QUADATO: Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Copia de datos de seguridad de QUADATO: Datos de artículos"}, {EnumNames.FileDescription.ZW7_Prog, "Copia de datos de seguridad de QUADATO: Diccionarios"}, {EnumNames.FileDescription.ZW8_Prog, "Copia de datos de seguridad de QUADATO: Datos de configuración"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Copia de seguridad de datos de QUADATO: proyecto básico"}, {EnumNames.FileDescription.ZWA_Prog, "Copia de seguridad de datos de QUADATO: Contornos"}

                    ,{EnumNames.FileType.Projects, "Proyectos"}, {EnumNames.FileType.Forms, "Formularios"}, {EnumNames.FileType.Templates, "Plantillas"}, {EnumNames.FileType.Symbols, "Símbolos"}
                    ,{EnumNames.FileType.Administration, "Gestión"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Revisiones"}
                    ,{EnumNames.FileType.PlotFrames, "Cajetines"}, {"Function definition", "Definición de función"}, {EnumNames.FileType.Translation, "Traducción"}
                    ,{EnumNames.FileType.Images, "Imágenes"}, {EnumNames.FileType.Parts, "Artículos"}, {EnumNames.FileType.Documents, "Documentos"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Esquemas"}
                    ,{EnumNames.FileType.SymbolMacros, "Macros de símbolos"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modelos de mecánica"}, {EnumNames.FileType.Outlines, "Contornos"}
                    }
                }
                ,{"1036", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Ouvrir au format CSV"},{EnumNames.FileDescription.ELK_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ELP_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ELR_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ELT_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ELX_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Ouvrir avec QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Ouvrir avec QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Ouvrir avec QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Projet QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Projet QUADATO avec gestion des révisions"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Projet QUADATO compressé"}, {EnumNames.FileDescription.ELR_Prog, "Projet QUADATO finalisé"}, {EnumNames.FileDescription.ELS_Prog, "Projet QUADATO transféré"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Projet de référence temporaire QUADATO"},{EnumNames.FileDescription.ELX_Prog, "Projet QUADATO compressé transféré"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Sauvegarde des données QUADATO : Projet"}, {EnumNames.FileDescription.ZW2_Prog, "Sauvegarde des données QUADATO : Bibliothèques de symboles"}, {EnumNames.FileDescription.ZW3_Prog, "Sauvegarde des données QUADATO : Cartouches"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Sauvegarde des données QUADATO : Formulaires"}, {EnumNames.FileDescription.ZW5_Prog, "Sauvegarde des données QUADATO : Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Sauvegarde des données QUADATO : Données d'article"}, {EnumNames.FileDescription.ZW7_Prog, "Sauvegarde des données QUADATO : Dictionnaires"}, {EnumNames.FileDescription.ZW8_Prog, "Sauvegarde des données QUADATO : Données de configuration"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Sauvegarde des données QUADATO : Projet de base"}, {EnumNames.FileDescription.ZWA_Prog, "Sauvegarde des données QUADATO : Contours"}

                    ,{EnumNames.FileType.Projects, "Projets"}, {EnumNames.FileType.Forms, "Formulaires"}, {EnumNames.FileType.Templates, "Modèles"}, {EnumNames.FileType.Symbols, "Symboles"}
                    ,{EnumNames.FileType.Administration, "Gestion"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Révisions"}
                    ,{EnumNames.FileType.PlotFrames, "Cartouches"}, {"Function definition", "Définition de fonction"}, {EnumNames.FileType.Translation, "Traduction"}
                    ,{EnumNames.FileType.Images, "Images"}, {EnumNames.FileType.Parts, "Articles"}, {EnumNames.FileType.Documents, "Documents"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schémas"}
                    ,{EnumNames.FileType.SymbolMacros, "Macros de symbole"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modèles mécaniques"}, {EnumNames.FileType.Outlines, "Contours"}
                    }
                }
                ,{"1038", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Megnyitás mint CSV"},{EnumNames.FileDescription.ELK_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ELL_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ELP_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ELR_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ELS_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ELT_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ELX_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZW2_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZW4_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZW5_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZW7_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZW8_Open , "Megnyitás QUADATO-nal"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Megnyitás QUADATO-nal"},{EnumNames.FileDescription.ZWA_Open , "Megnyitás QUADATO-nal"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO-projekt"},{EnumNames.FileDescription.ELL_Prog, "QUADATO projekt revíziókövetéssel"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Becsomagolt QUADATO projekt"}, {EnumNames.FileDescription.ELR_Prog, "Lezárt QUADATO-projekt"}, {EnumNames.FileDescription.ELS_Prog, "Kitárolt QUADATO projekt"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Ideiglenes QUADATO referencia projekt"},{EnumNames.FileDescription.ELX_Prog, "Kitárolt, becsomagolt QUADATO projekt"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO adatmentés: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO adatmentés: Szimbólumkönyvtárak"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO adatmentés: Rajzlapok"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO adatmentés: Űrlapok"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO adatmentés: Makrók"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO adatmentés: Cikkadatok"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO adatmentés: Szótárak"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO adatmentés: Konfigurációs adatok"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO adatmentés: Alapprojekt"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO adatmentés: kontúrok"}

                    ,{EnumNames.FileType.Projects, "Projektek"}, {EnumNames.FileType.Forms, "Űrlapok"}, {EnumNames.FileType.Templates, "Sablonok"}, {EnumNames.FileType.Symbols, "Szimbólumok"}
                    ,{EnumNames.FileType.Administration, "Kezelés"}, {EnumNames.FileType.Macros, "Makrók"}, {EnumNames.FileType.Revisions, "Revíziók"}
                    ,{EnumNames.FileType.PlotFrames, "Rajzlapok"}, {"Function definition", "Funkciódefiníció"}, {EnumNames.FileType.Translation, "Fordítás"}
                    ,{EnumNames.FileType.Images, "Képek"}, {EnumNames.FileType.Parts, "Cikk"}, {EnumNames.FileType.Documents, "Dokumentumok"}
                    ,{EnumNames.FileType.Scripts, "Szkriptek"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Séma"}
                    ,{EnumNames.FileType.SymbolMacros, "Szimbólummakrók"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanikamodellek"}, {EnumNames.FileType.Outlines, "Kontúrok"}
                    }
                }
                ,{"1040", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Apri come CSV"},{EnumNames.FileDescription.ELK_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ELP_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ELR_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ELT_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ELX_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Apri con QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Apri con QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Apri con QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Progetto QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Progetto QUADATO con gestione revisioni"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Progetto QUADATO compresso"}, {EnumNames.FileDescription.ELR_Prog, "Progetto QUADATO completato"}
                    ,{EnumNames.FileDescription.ELS_Prog, "Progetto QUADATO salvato all'esterno"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Progetto di riferimento QUADATO temporaneo"},{EnumNames.FileDescription.ELX_Prog, "Progetto QUADATO compresso salvato all'esterno"}
                    ,{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Backup dati QUADATO: Progetto"}, {EnumNames.FileDescription.ZW2_Prog, "Backup dati QUADATO: Biblioteche simboli"}, {EnumNames.FileDescription.ZW3_Prog, "Backup dati QUADATO: Fogli normali"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Backup dati QUADATO: Moduli"}, {EnumNames.FileDescription.ZW5_Prog, "Backup dati QUADATO: Macro"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Backup dati QUADATO: Dati articoli"}, {EnumNames.FileDescription.ZW7_Prog, "Backup dati QUADATO: Dizionari"}, {EnumNames.FileDescription.ZW8_Prog, "Backup dati QUADATO: Dati di configurazione"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Backup dati QUADATO: Progetto di base"}, {EnumNames.FileDescription.ZWA_Prog, "Backup dati QUADATO: Profili"}

                    ,{EnumNames.FileType.Projects, "Progetti"}, {EnumNames.FileType.Forms, "Moduli"}, {EnumNames.FileType.Templates, "Modelli"}, {EnumNames.FileType.Symbols, "Simboli"}
                    ,{EnumNames.FileType.Administration, "Gestione"}, {EnumNames.FileType.Macros, "Macro"}, {EnumNames.FileType.Revisions, "Revisioni"}
                    ,{EnumNames.FileType.PlotFrames, "Fogli normali"}, {"Function definition", "Definizione di funzione"}, {EnumNames.FileType.Translation, "Traduzione"}
                    ,{EnumNames.FileType.Images, "Immagini"}, {EnumNames.FileType.Parts, "Articoli"}, {EnumNames.FileType.Documents, "Documenti"}
                    ,{EnumNames.FileType.Scripts, "Script"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schemi"}
                    ,{EnumNames.FileType.SymbolMacros, "Macro simbolo"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modelli meccanica"}, {EnumNames.FileType.Outlines, "Profili"}
                    }
                }
                ,{"1041", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "CSVとして開く"},{EnumNames.FileDescription.ELK_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ELL_Open , "QUADATO で開く"},{EnumNames.FileDescription.ELP_Open , "QUADATO で開く"},{EnumNames.FileDescription.ELR_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ELS_Open , "QUADATO で開く"},{EnumNames.FileDescription.ELT_Open , "QUADATO で開く"},{EnumNames.FileDescription.ELX_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ELKX_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "QUADATO で編集"}
                    ,{EnumNames.FileDescription.ZW1_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZW2_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ZW3_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZW4_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZW5_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ZW6_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZW7_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZW8_Open , "QUADATO で開く"}
                    ,{EnumNames.FileDescription.ZW9_Open , "QUADATO で開く"},{EnumNames.FileDescription.ZWA_Open , "QUADATO で開く"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO プロジェクト"},{EnumNames.FileDescription.ELL_Prog, "リビジョン追跡付き QUADATO プロジェクト"}
                    ,{EnumNames.FileDescription.ELP_Prog, "圧縮された QUADATO プロジェクト"}, {EnumNames.FileDescription.ELR_Prog, "完了した QUADATO プロジェクト"}, {EnumNames.FileDescription.ELS_Prog, "外部編集のために書き込み保護されている QUADATO プロジェクト"}
                    ,{EnumNames.FileDescription.ELT_Prog, "QUADATO 一時参照プロジェクト"},{EnumNames.FileDescription.ELX_Prog, "外部編集のために書き込み保護されている、圧縮された QUADATO プロジェクト"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO ボールト プロジェクト"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO バックアップ: プロジェクト"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO バックアップ: シンボル"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO バックアップ: 標準シート"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO バックアップ: フォーム"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO バックアップ: マクロ"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO バックアップ: 部品"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO バックアップ: 辞書"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO バックアップ: 構成データ"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO データ バックアップ: 基本プロジェクト"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO データ バックアップ: 外形"}

                    ,{EnumNames.FileType.Projects, "プロジェクト"}, {EnumNames.FileType.Forms, "フォーム"}, {EnumNames.FileType.Templates, "テンプレート"}, {EnumNames.FileType.Symbols, "シンボル"}
                    ,{EnumNames.FileType.Administration, "管理"}, {EnumNames.FileType.Macros, "マクロ"}, {EnumNames.FileType.Revisions, "リビジョン"}
                    ,{EnumNames.FileType.PlotFrames, "図枠"}, {"Function definition", "機能定義"}, {EnumNames.FileType.Translation, "翻訳"}
                    ,{EnumNames.FileType.Images, "イメージ"}, {EnumNames.FileType.Parts, "部品"}, {EnumNames.FileType.Documents, "ドキュメント"}
                    ,{EnumNames.FileType.Scripts, "スクリプト"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "スキーム"}
                    ,{EnumNames.FileType.SymbolMacros, "シンボル マクロ"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "メカニカル モデル"}, {EnumNames.FileType.Outlines, "外形"}
                    }
                }
                ,{"1042", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "CSV로 열기"},{EnumNames.FileDescription.ELK_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ELL_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ELP_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ELR_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ELS_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ELT_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ELX_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ELKX_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZW2_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ZW3_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZW4_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZW5_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ZW6_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZW7_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZW8_Open , "EPLAN으로 열기"}
                    ,{EnumNames.FileDescription.ZW9_Open , "EPLAN으로 열기"},{EnumNames.FileDescription.ZWA_Open , "EPLAN으로 열기"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO 프로젝트"},{EnumNames.FileDescription.ELL_Prog, "개정 추적이 포함된 QUADATO 프로젝트"}
                    ,{EnumNames.FileDescription.ELP_Prog, "패키지된 QUADATO 프로젝트"}, {EnumNames.FileDescription.ELR_Prog, "완료된 QUADATO 프로젝트"}, {EnumNames.FileDescription.ELS_Prog, "파일 오프된 QUADATO 프로젝트"}
                    ,{EnumNames.FileDescription.ELT_Prog, "임시 QUADATO 참조 프로젝트"},{EnumNames.FileDescription.ELX_Prog, "파일 오프되고 패키지된 QUADATO 프로젝트"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO 데이터 백업: 프로젝트"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO 데이터 백업: 심볼 라이브러리"}
                    ,{EnumNames.FileDescription.ZW3_Prog, "QUADATO 데이터 백업: 출력 양식"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO 데이터 백업: 양식"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO 데이터 백업: 매크로"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO 데이터 백업: 부품 데이터"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO 데이터 백업: 사전"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO 데이터 백업: 구성 데이터"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO 데이터 백업: 기본 프로젝트"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO 데이터 백업: 외곽"}

                    ,{EnumNames.FileType.Projects, "프로젝트"}, {EnumNames.FileType.Forms, "양식"}, {EnumNames.FileType.Templates, "템플릿"}, {EnumNames.FileType.Symbols, "심볼"}
                    ,{EnumNames.FileType.Administration, "관리"}, {EnumNames.FileType.Macros, "매크로"}, {EnumNames.FileType.Revisions, "개정"}
                    ,{EnumNames.FileType.PlotFrames, "출력 양식"}, {"Function definition", "기능 정의"}, {EnumNames.FileType.Translation, "번역"}
                    ,{EnumNames.FileType.Images, "이미지"}, {EnumNames.FileType.Parts, "부품"}, {EnumNames.FileType.Documents, "문서"}
                    ,{EnumNames.FileType.Scripts, "스크립트"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "구성"}
                    ,{EnumNames.FileType.SymbolMacros, "심볼 매크로"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "기계 모델"}, {EnumNames.FileType.Outlines, "외곽"}
                    }
                }
                ,{"1043", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Openen als CSV"},{EnumNames.FileDescription.ELK_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ELP_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ELR_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ELT_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ELX_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Openen met QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Openen met QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Openen met QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO-project"},{EnumNames.FileDescription.ELL_Prog, "QUADATO project with revision tracking"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Ingepakt QUADATO-project"}, {EnumNames.FileDescription.ELR_Prog, "Afgesloten QUADATO-project"}
                    ,{EnumNames.FileDescription.ELS_Prog, "Veilig opgeslagen QUADATO-project"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Tijdelijk QUADATO-referentieproject"},{EnumNames.FileDescription.ELX_Prog, "Veilig opgeslagen, ingepakt QUADATO-project"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO backup: Project"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO backup: Symboolbibliotheken"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO backup: Plotkaders"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO backup: Formulieren"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO backup: Macro's"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO backup: Artikelgegevens"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO backup: Woordenboeken"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO backup: Configuratiegegevens"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO backup: Basisproject"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO backup: Contouren"}

                    ,{EnumNames.FileType.Projects, "Projecten"}, {EnumNames.FileType.Forms, "Formulieren"}, {EnumNames.FileType.Templates, "Sjablonen"}, {EnumNames.FileType.Symbols, "Symbolen"}
                    ,{EnumNames.FileType.Administration, "Beheer"}, {EnumNames.FileType.Macros, "Macro's"}, {EnumNames.FileType.Revisions, "Revisies"}
                    ,{EnumNames.FileType.PlotFrames, "Plotkaders"}, {"Function definition", "Functiedefinitie"}, {EnumNames.FileType.Translation, "Vertaling"}
                    ,{EnumNames.FileType.Images, "Afbeeldingen"}, {EnumNames.FileType.Parts, "Artikelen"}, {EnumNames.FileType.Documents, "Documenten"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schema's"}
                    ,{EnumNames.FileType.SymbolMacros, "Symboolmacro's"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanische modellen"}, {EnumNames.FileType.Outlines, "Contouren"}
                    }
                }
                ,{"1045", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Otwórz jako CSV"},{EnumNames.FileDescription.ELK_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ELP_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ELR_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ELT_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ELX_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Otwórz za pomocą QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Otwórz za pomocą QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Otwórz za pomocą QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Projekt QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Projekt QUADATO z zarządzaniem poprawkami"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Spakowany projekt QUADATO"}, {EnumNames.FileDescription.ELR_Prog, "Zakończony projekt QUADATO"}, {EnumNames.FileDescription.ELS_Prog, "Zarchiwizowany projekt QUADATO"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Tymczasowy projekt porównawczy QUADATO"},{EnumNames.FileDescription.ELX_Prog, "Zarchiwizowany, spakowany projekt QUADATO"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Zabezpieczenie danych QUADATO: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "Zabezpieczenie danych QUADATO: Biblioteki symboli"}, {EnumNames.FileDescription.ZW3_Prog, "Zabezpieczenie danych QUADATO: Arkusze normowe"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Zabezpieczenie danych QUADATO: Formularze"}, {EnumNames.FileDescription.ZW5_Prog, "Zabezpieczenie danych QUADATO: Makra"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Zabezpieczenie danych QUADATO: Dane artykułu"}, {EnumNames.FileDescription.ZW7_Prog, "Zabezpieczenie danych QUADATO: Słowniki"}, {EnumNames.FileDescription.ZW8_Prog, "Zabezpieczenie danych QUADATO: Dane konfiguracyjne"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Zabezpieczenie danych QUADATO: Projekt bazowy"}, {EnumNames.FileDescription.ZWA_Prog, "Zabezpieczenie danych QUADATO: Kontury"}

                    ,{EnumNames.FileType.Projects, "Projekty"}, {EnumNames.FileType.Forms, "Formularze"}, {EnumNames.FileType.Templates, "Szablony"}, {EnumNames.FileType.Symbols, "Symbole"}
                    ,{EnumNames.FileType.Administration, "Zarządzanie"}, {EnumNames.FileType.Macros, "Makra"}, {EnumNames.FileType.Revisions, "Rewizje"}
                    ,{EnumNames.FileType.PlotFrames, "Arkusze normowe"}, {"Function definition", "Definicja funkcji"}, {EnumNames.FileType.Translation, "Tłumaczenie"}
                    ,{EnumNames.FileType.Images, "Rysunki"}, {EnumNames.FileType.Parts, "Artykuł"}, {EnumNames.FileType.Documents, "Dokumenty"}
                    ,{EnumNames.FileType.Scripts, "Skrypty"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schematy"}
                    ,{EnumNames.FileType.SymbolMacros, "Makra symboli"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modele mechaniczne"}, {EnumNames.FileType.Outlines, "Kontury"}
                    }
                }
                ,{"1046", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Abrir como CSV"},{EnumNames.FileDescription.ELK_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELP_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELR_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELT_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELX_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Abrir com QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Projeto QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Projeto QUADATO com controle de revisão"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Projeto QUADATO compactado"}, {EnumNames.FileDescription.ELR_Prog, "Projeto QUADATO finalizado"}, {EnumNames.FileDescription.ELS_Prog, "Projeto QUADATO desarquivado"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Projeto de referência QUADATO temporário"},{EnumNames.FileDescription.ELX_Prog, "Projeto QUADATO desarquivado, compactado"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Backup de dados QUADATO: Projeto"}, {EnumNames.FileDescription.ZW2_Prog, "Backup de dados QUADATO: Bibliotecas de símbolos"}, {EnumNames.FileDescription.ZW3_Prog, "Backup de dados QUADATO: Molduras"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Backup de dados QUADATO: Formulários"}, {EnumNames.FileDescription.ZW5_Prog, "Backup de dados QUADATO: Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Backup de dados QUADATO: Dados de peças"}, {EnumNames.FileDescription.ZW7_Prog, "Backup de dados QUADATO: Dicionários"}, {EnumNames.FileDescription.ZW8_Prog, "Backup de dados QUADATO: Dados de configuração"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Backup de dados QUADATO: Projeto de base"}, {EnumNames.FileDescription.ZWA_Prog, "Backup de dados QUADATO: Esboços"}

                    ,{EnumNames.FileType.Projects, "Projetos"}, {EnumNames.FileType.Forms, "Formulários"}, {EnumNames.FileType.Templates, "Modelos"}, {EnumNames.FileType.Symbols, "Símbolos"}
                    ,{EnumNames.FileType.Administration, "Gerenciamento"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Revisões"}
                    ,{EnumNames.FileType.PlotFrames, "Molduras"}, {"Function definition", "Definição de função"}, {EnumNames.FileType.Translation, "Tradução"}
                    ,{EnumNames.FileType.Images, "Imagens"}, {EnumNames.FileType.Parts, "Peças"}, {EnumNames.FileType.Documents, "Documentos"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Esquemas"}
                    ,{EnumNames.FileType.SymbolMacros, "Macros de símbolos"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modelos mecânicos"}, {EnumNames.FileType.Outlines, "Esboços"}
                    }
                }
                ,{"1048", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Open as CSV"},{EnumNames.FileDescription.ELK_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELP_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELR_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELT_Open , "Open with QUADATO"},{EnumNames.FileDescription.ELX_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Open with QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Open with QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Open with QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO project"},{EnumNames.FileDescription.ELL_Prog, "QUADATO project with revision tracking"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Zipped QUADATO project"}, {EnumNames.FileDescription.ELR_Prog, "Completed QUADATO project"}, {EnumNames.FileDescription.ELS_Prog, "Filed-off QUADATO project"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Temporary QUADATO reference project"},{EnumNames.FileDescription.ELX_Prog, "Filed-off, zipped QUADATO project"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO backup: Project"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO backup: Symbols"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO backup: Standard sheets"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO backup: Forms"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO backup: Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO backup: Parts"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO backup: Dictionaries"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO backup: Configuration data"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO data backup: Basic project"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO data backup: Outlines"}

                    ,{EnumNames.FileType.Projects, "Projects"}, {EnumNames.FileType.Forms, "Forms"}, {EnumNames.FileType.Templates, "Templates"}, {EnumNames.FileType.Symbols, "Symbols"}
                    ,{EnumNames.FileType.Administration, "Administration"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Revisions"}
                    ,{EnumNames.FileType.PlotFrames, "PlotFrames"}, {"Function definition", "Function definition"}, {EnumNames.FileType.Translation, "Translation"}
                    ,{EnumNames.FileType.Images, "Images"}, {EnumNames.FileType.Parts, "Parts"}, {EnumNames.FileType.Documents, "Documents"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Schemes"}
                    ,{EnumNames.FileType.SymbolMacros, "SymbolMacros"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mechanical models"}, {EnumNames.FileType.Outlines, "Outlines"}
                    }
                }
                ,{"1049", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Открыть как CSV"},{EnumNames.FileDescription.ELK_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ELP_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ELR_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ELT_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ELX_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Откройте при помощи QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Откройте при помощи QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Откройте при помощи QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Проект QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Проект QUADATO с управлением резервирования"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Упакованный проект QUADATO"}, {EnumNames.FileDescription.ELR_Prog, "Закрытый проект QUADATO"}, {EnumNames.FileDescription.ELS_Prog, "Выгруженный проект QUADATO"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Временный исходный проект QUADATO"},{EnumNames.FileDescription.ELX_Prog, "Выгруженный запакованный проект QUADATO"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Резервирование данных при помощи QUADATO: Проект"}, {EnumNames.FileDescription.ZW2_Prog, "Резервирование данных при помощи QUADATO: Библиотеки символов"}, {EnumNames.FileDescription.ZW3_Prog, "Резервирование данных при помощи QUADATO: Рамки"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Резервирование данных при помощи QUADATO: Формы"}, {EnumNames.FileDescription.ZW5_Prog, "Резервирование данных при помощи QUADATO: Макросы"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Резервирование данных при помощи QUADATO: Данные элемента"}, {EnumNames.FileDescription.ZW7_Prog, "Резервирование данных при помощи QUADATO: Словарь"}, {EnumNames.FileDescription.ZW8_Prog, "Резервирование данных при помощи QUADATO: Данные конфигурации"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Резервирование данных QUADATO: Базовый проект"}, {EnumNames.FileDescription.ZWA_Prog, "Резервирование данных QUADATO: Контуры"}

                    ,{EnumNames.FileType.Projects, "Проекты"}, {EnumNames.FileType.Forms, "Формы"}, {EnumNames.FileType.Templates, "Шаблоны"}, {EnumNames.FileType.Symbols, "Символы"}
                    ,{EnumNames.FileType.Administration, "Управление"}, {EnumNames.FileType.Macros, "Макросы"}, {EnumNames.FileType.Revisions, "Версии"}
                    ,{EnumNames.FileType.PlotFrames, "Рамки"}, {"Function definition", "Определение функции"}, {EnumNames.FileType.Translation, "Перевод"}
                    ,{EnumNames.FileType.Images, "Рисунки"}, {EnumNames.FileType.Parts, "Элементы"}, {EnumNames.FileType.Documents, "Документы"}
                    ,{EnumNames.FileType.Scripts, "Сценарии"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Схемы"}
                    ,{EnumNames.FileType.SymbolMacros, "Макросы символов"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Механическая модель"}, {EnumNames.FileType.Outlines, "Контуры"}
                    }
                }
                ,{"1053", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Öppna som CSV"},{EnumNames.FileDescription.ELK_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ELP_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ELR_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ELT_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ELX_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Öppna med QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Öppna med QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Öppna med QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO-projekt"},{EnumNames.FileDescription.ELL_Prog, "QUADATO-projekt med revisionshantering"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Packat QUADATO-projekt"}, {EnumNames.FileDescription.ELR_Prog, "Avslutat QUADATO-projekt"}, {EnumNames.FileDescription.ELS_Prog, "Utsparat QUADATO-projekt"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Temporärt QUADATO-referensprojekt"},{EnumNames.FileDescription.ELX_Prog, "Utsparat, packat QUADATO-projekt"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO säkerhetskopiering: Projekt"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO säkerhetskopiering: Symbolbibliotek"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO säkerhetskopiering: Ritningsblanketter"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO säkerhetskopiering: Formulär"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO säkerhetskopiering: Makron"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO säkerhetskopiering: Artikeldata"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO säkerhetskopiering: Ordlistor"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO säkerhetskopiering: Konfigurationsdata"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO säkerhetskopiering: Basprojekt"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO säkerhetskopiering: Konturer"}

                    ,{EnumNames.FileType.Projects, "Projekt"}, {EnumNames.FileType.Forms, "Formulär"}, {EnumNames.FileType.Templates, "Mallar"}, {EnumNames.FileType.Symbols, "Symboler"}
                    ,{EnumNames.FileType.Administration, "Administration"}, {EnumNames.FileType.Macros, "Makron"}, {EnumNames.FileType.Revisions, "Revisioner"}
                    ,{EnumNames.FileType.PlotFrames, "Ritningsblanketter"}, {"Function definition", "Funktionsdefinition"}, {EnumNames.FileType.Translation, "Översättning"}
                    ,{EnumNames.FileType.Images, "Bilder"}, {EnumNames.FileType.Parts, "Artikel"}, {EnumNames.FileType.Documents, "Dokument"}
                    ,{EnumNames.FileType.Scripts, "Skript"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Scheman"}
                    ,{EnumNames.FileType.SymbolMacros, "Symbolmakron"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mekaniska modeller"}, {EnumNames.FileType.Outlines, "Konturer"}
                    }
                }
                ,{"1055", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "CSV olarak aç"},{EnumNames.FileDescription.ELK_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ELL_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ELP_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ELR_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ELS_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ELT_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ELX_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ELKX_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "QUADATO ile düzenle"}
                    ,{EnumNames.FileDescription.ZW1_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZW2_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ZW3_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZW4_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZW5_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ZW6_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZW7_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZW8_Open , "QUADATO ile aç"}
                    ,{EnumNames.FileDescription.ZW9_Open , "QUADATO ile aç"},{EnumNames.FileDescription.ZWA_Open , "QUADATO ile aç"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO oturum açma veritabanı"},{EnumNames.FileDescription.ELK_Prog, "QUADATO projesi"},{EnumNames.FileDescription.ELL_Prog, "Revizyon takipli QUADATO projesi"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Paketlenen QUADATO projesi"}, {EnumNames.FileDescription.ELR_Prog, "Tamamlanan QUADATO projesi"}, {EnumNames.FileDescription.ELS_Prog, "Taşınan QUADATO projesi"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Geçici QUADATO referans projesi"},{EnumNames.FileDescription.ELX_Prog, "Taşınan, paketlenen QUADATO projesi"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault projesi"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO veri yedekleme: Proje"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO veri yedekleme: Sembol kütüphaneleri"}
                    ,{EnumNames.FileDescription.ZW3_Prog, "QUADATO veri yedekleme: Çizim alanları"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO veri yedekleme: Formlar"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO veri yedekleme: Makrolar"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO veri yedekleme: Ürün verileri"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO veri yedekleme: Sözlükler"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO veri yedekleme: Yapılandırma verileri"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO veri yedekleme: Temel proje"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO veri yedekleme: Konturlar"}

                    ,{EnumNames.FileType.Projects, "Projeler"}, {EnumNames.FileType.Forms, "Formlar"}, {EnumNames.FileType.Templates, "Şablonlar"}, {EnumNames.FileType.Symbols, "Semboller"}
                    ,{EnumNames.FileType.Administration, "Yönetim"}, {EnumNames.FileType.Macros, "Makrolar"}, {EnumNames.FileType.Revisions, "Revizyonlar"}
                    ,{EnumNames.FileType.PlotFrames, "Çizim alanları"}, {"Function definition", "Fonksiyon tanımı"}, {EnumNames.FileType.Translation, "Tercüme"}
                    ,{EnumNames.FileType.Images, "Resimler"}, {EnumNames.FileType.Parts, "Ürünler"}, {EnumNames.FileType.Documents, "Dokümanlar"}
                    ,{EnumNames.FileType.Scripts, "Script'ler"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Şemalar"}
                    ,{EnumNames.FileType.SymbolMacros, "Sembol makroları"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Mekanik modeller"}, {EnumNames.FileType.Outlines, "Konturlar"}
                    }
                }
                ,{"2052", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "打开为CSV文件"},{EnumNames.FileDescription.ELK_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ELL_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ELP_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ELR_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ELS_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ELT_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ELX_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ELKX_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZW2_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ZW3_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZW4_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZW5_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ZW6_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZW7_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZW8_Open , "用 QUADATO 打开"}
                    ,{EnumNames.FileDescription.ZW9_Open , "用 QUADATO 打开"},{EnumNames.FileDescription.ZWA_Open , "用 QUADATO 打开"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "QUADATO 项目"},{EnumNames.FileDescription.ELL_Prog, "具有修订管理的 QUADATO 项目"}
                    ,{EnumNames.FileDescription.ELP_Prog, "压缩成包的 QUADATO 项目"}, {EnumNames.FileDescription.ELR_Prog, "已完成的 QUADATO 项目"}, {EnumNames.FileDescription.ELS_Prog, "调出的 QUADATO 项目"}
                    ,{EnumNames.FileDescription.ELT_Prog, "临时 QUADATO 参考项目"},{EnumNames.FileDescription.ELX_Prog, "锁定导出并压缩成包的 QUADATO 项目"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "QUADATO 数据备份：项目"}, {EnumNames.FileDescription.ZW2_Prog, "QUADATO 数据备份：符号库"}, {EnumNames.FileDescription.ZW3_Prog, "QUADATO 数据备份：图框"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "QUADATO 数据备份：表格"}, {EnumNames.FileDescription.ZW5_Prog, "QUADATO 数据备份：宏"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "QUADATO 数据备份：部件数据"}, {EnumNames.FileDescription.ZW7_Prog, "QUADATO 数据备份：语言数据库"}, {EnumNames.FileDescription.ZW8_Prog, "QUADATO 数据备份： 配置数据"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "QUADATO 数据备份: 基本项目"}, {EnumNames.FileDescription.ZWA_Prog, "QUADATO 数据备份：轮廓线"}

                    ,{EnumNames.FileType.Projects, "项目"}, {EnumNames.FileType.Forms, "表格"}, {EnumNames.FileType.Templates, "模板"}, {EnumNames.FileType.Symbols, "符号"}
                    ,{EnumNames.FileType.Administration, "管理"}, {EnumNames.FileType.Macros, "宏"}, {EnumNames.FileType.Revisions, "修订"}
                    ,{EnumNames.FileType.PlotFrames, "图框"}, {"Function definition", "功能定义"}, {EnumNames.FileType.Translation, "翻译"}
                    ,{EnumNames.FileType.Images, "图片"}, {EnumNames.FileType.Parts, "部件"}, {EnumNames.FileType.Documents, "文档"}
                    ,{EnumNames.FileType.Scripts, "脚本"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "配置"}
                    ,{EnumNames.FileType.SymbolMacros, "符号宏"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "机械模型"}, {EnumNames.FileType.Outlines, "轮廓线"}
                    }
                }
                ,{"2070", new Dictionary<string,string>
                {
                    {EnumNames.FileDescription.ELDB_Open , "Abrir como CSV"},{EnumNames.FileDescription.ELK_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELL_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELP_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELR_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELS_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELT_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ELX_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ELKX_Edit, "Edit with QUADATO"}
                    ,{EnumNames.FileDescription.ZW1_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW2_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW3_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW4_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW5_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW6_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW7_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZW8_Open , "Abrir com QUADATO"}
                    ,{EnumNames.FileDescription.ZW9_Open , "Abrir com QUADATO"},{EnumNames.FileDescription.ZWA_Open , "Abrir com QUADATO"}

                    ,{EnumNames.FileDescription.ELDB_Prog, "QUADATO-Logging-Datenbank"},{EnumNames.FileDescription.ELK_Prog, "Projecto QUADATO"},{EnumNames.FileDescription.ELL_Prog, "Projecto QUADATO com controle de revisão"}
                    ,{EnumNames.FileDescription.ELP_Prog, "Projecto QUADATO compactado"}, {EnumNames.FileDescription.ELR_Prog, "Projecto QUADATO concluído"}, {EnumNames.FileDescription.ELS_Prog, "Projecto QUADATO removido"}
                    ,{EnumNames.FileDescription.ELT_Prog, "Projecto de referência QUADATO temporário"},{EnumNames.FileDescription.ELX_Prog, "Projecto QUADATO removido, compactado"},{EnumNames.FileDescription.ELKX_Prog, "QUADATO Vault project"}
                    ,{EnumNames.FileDescription.ZW1_Prog, "Backup de dados QUADATO: Projecto"}, {EnumNames.FileDescription.ZW2_Prog, "Backup de dados QUADATO: Bibliotecas de símbolos"}, {EnumNames.FileDescription.ZW3_Prog, "Backup de dados QUADATO: Folhas padrão"}
                    ,{EnumNames.FileDescription.ZW4_Prog, "Backup de dados QUADATO: Formulários"}, {EnumNames.FileDescription.ZW5_Prog, "Backup de dados QUADATO: Macros"}
                    ,{EnumNames.FileDescription.ZW6_Prog, "Backup de dados QUADATO: Dados de peças"}, {EnumNames.FileDescription.ZW7_Prog, "Backup de dados QUADATO: Dicionários"}, {EnumNames.FileDescription.ZW8_Prog, "Backup de dados QUADATO: Dados de configuração"}
                    ,{EnumNames.FileDescription.ZW9_Prog, "Cópia de segurança de dados QUADATO: Projecto de base"}, {EnumNames.FileDescription.ZWA_Prog, "Cópia de segurança de dados QUADATO: Contornos"}

                    ,{EnumNames.FileType.Projects, "Projectos"}, {EnumNames.FileType.Forms, "Formulários"}, {EnumNames.FileType.Templates, "Modelos"}, {EnumNames.FileType.Symbols, "Símbolos"}
                    ,{EnumNames.FileType.Administration, "Gestão"}, {EnumNames.FileType.Macros, "Macros"}, {EnumNames.FileType.Revisions, "Revisões"}
                    ,{EnumNames.FileType.PlotFrames, "Folhas padrão"}, {"Function definition", "Definição de função"}, {EnumNames.FileType.Translation, "Tradução"}
                    ,{EnumNames.FileType.Images, "Imagens"}, {EnumNames.FileType.Parts, "Peças"}, {EnumNames.FileType.Documents, "Documentos"}
                    ,{EnumNames.FileType.Scripts, "Scripts"}, {EnumNames.FileType.Dxf, "DXF_DWG"}, {EnumNames.FileType.Schemes, "Esquemas"}
                    ,{EnumNames.FileType.SymbolMacros, "Macros de símbolos"}, {EnumNames.FileType.Xml, "XML"}, {EnumNames.FileType.Ppe, "PPE"}
                    ,{"Mechanical models", "Modelos mecânicos"}, {EnumNames.FileType.Outlines, "Contornos"}
                    }
                }
        };

        /// <summary>
        /// Lists the outer keys of m_ExternalDescriptions, the twenty locale id strings that own a
        /// translation table, from "1028" to "2070". A new array is built on every read, so a
        /// caller may sort or change it without touching the table, but each read allocates again.
        /// The order is whatever the Dictionary enumerator yields. For a dictionary that is only
        /// filled and never trimmed, that is in practice the declaration order, but the Dictionary
        /// contract does not promise it. sAvailableQuadatoLangNames iterates this property, so its
        /// names line up with these ids index by index.
        /// </summary>
        public static string[] sAvailableLangIds
        {
            // The getter copies the keys one by one into a new list rather than handing out the
            // Keys collection. The outer dictionary, which no member of the class returns,
            // therefore keeps its twenty entries whatever callers do with the result.
            get
            {
                // Starts empty and receives exactly one element per outer entry. Nothing in the
                // class adds to or removes from the outer dictionary after initialization, so the
                // finished array always has twenty elements for the shown data. None of them is
                // null or repeated, because dictionary keys are unique and non-null.
                var lLanguages = new List<string>();
                // Each entry pairs a locale id with its inner translation dictionary. Only the key
                // is read, so the inner tables are neither walked nor exposed here, and the loop
                // takes one step per language however many strings each table holds.
                foreach (var myLangntry in m_ExternalDescriptions)
                {
                    // The key is added exactly as written in the initializer, for example "1031"
                    // for the table that m_LanguageName names "de_DE", with no parsing or
                    // validation. sAvailableQuadatoLangNames later feeds these strings to
                    // Convert.ToInt32 and depends on every one of them being a plain decimal
                    // number.
                    lLanguages.Add(myLangntry.Key);
                }
                // ToArray copies the list into a new array of the same length and order. The list
                // is then dropped, so the caller holds the only reference to the returned array.
                return lLanguages.ToArray();
            }
        }

        //hier wird der Sprachencode zu jedem Wert des ersten Dictionary gemapped
        static Dictionary<string, string> m_LanguageMapping = new Dictionary<string, string>
        {
           {"1029", "1029"},{"1030", "1030"}
           ,{"1031", "1031"},{"2055", "1031"},{"3079", "1031"},{"4103", "1031"}
           ,{"5127", "1031"} ,{"1033", "1033"},{"2057", "1033"},{"3081", "1033"}
           ,{"4105", "1033"},{"5129", "1033"},{"6153", "1033"},{"7177", "1033"}
           ,{"8201", "1033"},{"9225", "1033"},{"10249", "1033"},{"11273", "1033"}
           ,{"12297", "1033"}  ,{"13321", "1033"}  ,{"16393", "1033"}
           ,{"1034", "1034"},{"3082", "1034"},{"11274", "1034"}
           ,{"16394", "1034"},{"13322", "1034"},{"9226", "1034"}
           ,{"5130", "1034"},{"7178", "1034"},{"12298", "1034"},{"17418", "1034"}
           ,{"4106", "1034"},{"18442", "1034"},{"2058", "1034"}
           ,{"19466", "1034"},{"6154", "1034"},{"15370", "1034"},{"10250", "1034"}
           ,{"20490", "1034"},{"14346", "1034"},{"8202", "1034"},{"22538", "1034"}
           ,{"1036", "1036"},{"2060", "1036"},{"3084", "1036"},{"4108", "1036"}
           ,{"1038", "1038"} ,{"1040", "1040"},{"2064", "1040"}
           ,{"1041", "1041"} ,{"1042", "1042"} ,{"1043", "1043"} ,{"1045", "1045"}
           ,{"1046", "1046"} ,{"2070", "2070"},{"1048", "1048"}
           ,{"2072", "1048"},{"1049", "1049"},{"1053", "1053"}
           ,{"1055", "1055"},{"2052", "2052"},{"1028", "1028"}
        };

        /// <summary>
        /// Gives a fixed culture name, written with an underscore, for every locale id that
        /// m_LanguageMapping lists: "1031" gives "de_DE" and "2055" gives "de_CH". Unlike
        /// m_LanguageMapping, regional ids keep their own region here. Both dictionaries list the
        /// same ids, so every id sQuadatoLanguage can return has an entry. sLanguageName, and
        /// through it sLanguageNames, reads this table; sAvailableQuadatoLangNames does not. A new
        /// mapping target needs an entry here too, otherwise sLanguageName returns null for it and
        /// sLanguageNames appends nothing for that element.
        /// </summary>
        static Dictionary<string, string> m_LanguageName = new Dictionary<string, string>
        {
            {"1029", "cs_CZ"},{"1030", "da_DK"},{"1031", "de_DE"},{"2055", "de_CH"},{"3079", "de_AT"},{"4103", "de_LU"},{"5127", "de_LI"}
            ,{"1033", "en_US"},{"2057", "en_GB"},{"3081", "en_AU"},{"4105", "en_CA"},{"5129", "en_NZ"},{"6153", "en_IE"},{"7177", "en_ZA"},{"8201", "en_JM"}
            ,{"9225", "en_CB"},{"10249", "en_BZ"},{"11273", "en_TT"},{"12297", "en_ZW"},{"13321", "en_PH"},{"16393", "en_IN"}
            ,{"1034", "es_ES"},{"3082", "es-ES"},{"11274", "es_AR"},{"16394", "es_BO"},{"13322", "es_CL"},{"9226", "es_CO"},{"5130", "es_CR"},{"7178", "es_DO"}
            ,{"12298", "es_EC"},{"17418", "es_SV"},{"4106", "es_GT"},{"18442", "es_HN"},{"2058", "es_MX"},{"19466", "es_NI"},{"6154", "es_PA"},{"15370", "es_PY"}
            ,{"10250", "es_PE"},{"20490", "es_PR"},{"14346", "es_UY"},{"8202", "es_VE"},{"22538", "es-419"}
            ,{"1036", "fr_FR"},{"2060", "fr_BE"},{"3084", "fr_CA"},{"4108", "fr_CH"}
            ,{"1038", "hu_HU"} ,{"1040", "it_IT"},{"2064", "it_CH"} ,{"1041", "ja_JP"} ,{"1042", "ko_KR"} ,{"1043", "nl_NL"} ,{"1045", "pl_PL"}
            ,{"1046", "pt_BR"},{"2070", "pt_PT"},{"1048", "ro_RO"},{"2072", "ro_MO"} ,{"1049", "ru_RU"},{"1053", "sv_SE"},{"1055", "tr_TR"},{"2052", "zh_CN"},{"1028", "zh_TW"}
        };

        /// <summary>
        /// Builds culture names for the table languages from the runtime's culture data rather than
        /// from m_LanguageName. For each id in sAvailableLangIds it parses the string to an integer
        /// and asks CultureInfo for that locale id. It then normalizes the culture to a specific
        /// one and rewrites hyphens as underscores. For example, "1031" yields "de-DE" and then
        /// "de_DE", and "2052" yields "zh_CN". The result has one name per table id, in the same
        /// order as sAvailableLangIds. Index i of both arrays therefore describes the same
        /// language, since nothing changes the outer dictionary between reads.
        /// </summary>
        public static string[] sAvailableQuadatoLangNames
        {
            // The getter does all its work on each read and keeps no cache. It stops at the first
            // failure instead of skipping a language: an id that does not parse as an Int32, or
            // one the runtime cannot resolve to a culture (reported by CultureInfo as
            // CultureNotFoundException), propagates out. No partial array is returned.
            get
            {
                // sAvailableLangIds builds a new array on each read, so it is read once into a
                // local and the loop works on that single snapshot instead of re-running the
                // property per step.
                var idents = sAvailableLangIds;
                // Filled in the same order as idents, one name per id, with no removal of
                // duplicates. Two ids that resolved to the same specific culture would yield the
                // same name twice, at two positions.
                var names = new List<string>();
                // No id is skipped and no filter is applied. An exception at any step inside the
                // loop ends the getter and discards the names already collected.
                foreach (var myIdent in idents)
                {
                    // Convert.ToInt32 parses the key using the current culture's number format, so
                    // "1031" becomes 1031. A key that is not a whole number in Int32 range throws
                    // FormatException or OverflowException. GetCultureInfo(int) returns a cached,
                    // read-only CultureInfo for that locale id, whose Name is the hyphenated form,
                    // for example "de-DE" for 1031 or "pt-PT" for 2070.
                    CultureInfo myculture = CultureInfo.GetCultureInfo(Convert.ToInt32(myIdent));
                    // CreateSpecificCulture turns a neutral culture name into a specific one with
                    // a region, and leaves an already specific name as it is. Only the Name of the
                    // new object is kept; the created culture is otherwise discarded. For 1041,
                    // whose culture name is already "ja-JP", this step returns "ja-JP" unchanged.
                    string lName = CultureInfo.CreateSpecificCulture(myculture.Name).Name;
                    // Replace swaps every hyphen, not only the first, so "ja-JP" becomes "ja_JP"
                    // and a name with more than one hyphen gets more than one underscore. This
                    // gives the underscore spelling that m_LanguageName also uses.
                    lName = lName.Replace('-', '_');
                    // Appended at the same index as the id it came from in idents, which keeps the
                    // two arrays aligned.
                    names.Add(lName);
                }

                // The list is copied into a new array, so each read returns an independent array
                // that callers may change freely.
                return names.ToArray();
            }
        }

        /// <summary>
        /// Exposes m_DefaultLanguage, "1033", the id sQuadatoLanguage returns for any input it does
        /// not list. It is itself one of the twenty table ids, so sTranslate and
        /// sExternalDescriptions find a full table for it, and m_LanguageName gives it "en_US". It
        /// can serve as a second lookup when sTranslate returns null for another language. There is
        /// no setter and no code in the class assigns the field after its initializer, so the value
        /// stays the same for the whole process.
        /// </summary>
        public static string sDefaultLanguageId
        {
            // Returned as stored, not passed through m_LanguageMapping. That step would change
            // nothing, since "1033" maps to itself there.
            get { return m_DefaultLanguage; }
        }

        /// <summary>
        /// Returns the translation table for an exact table id, or an empty dictionary when the id
        /// has no table. It does not consult m_LanguageMapping, so regional ids such as "2057" or
        /// "3082" find nothing; pass them through sQuadatoLanguage first. On a hit the result is
        /// the very dictionary stored in m_ExternalDescriptions, not a copy. Changing it alters
        /// what sTranslate returns for that language for the rest of the process, and concurrent
        /// readers are only safe without locking while no caller mutates it. A null key throws
        /// ArgumentNullException.
        /// </summary>
        public static Dictionary<string, string> sExternalDescriptions(string key)
        {
            var lDescriptionStruct = new Dictionary<string, string>();
            // A single exact, case-sensitive lookup on the id string. When the id is absent,
            // TryGetValue sets the out variable to null, so the branch below is what keeps this
            // method from ever returning null.
            if (!m_ExternalDescriptions.TryGetValue(key, out lDescriptionStruct))
            {
                // A fresh, empty dictionary is created per miss. Lookups in it simply fail, so in
                // sTranslate an unknown language turns into a null result rather than an
                // exception. A caller that adds entries to it changes nothing stored and nothing
                // seen by the next call.
                lDescriptionStruct = new Dictionary<string, string>();
            }
            // Never null: either the stored table for the id or the new empty one.
            return lDescriptionStruct;
        }

        /// <summary>
        /// Looks up one string: lng picks the language table through sExternalDescriptions and key
        /// picks the entry. For example, sTranslate("1031", EnumNames.FileType.Macros) gives
        /// "Makros", and sTranslate("1034", "Function definition") gives "Definición de función".
        /// Both a language without a table and a key missing from the table yield null, not
        /// string.Empty and not the "1033" text, so a caller wanting a fallback must test for null.
        /// lng must already be a table id: "2055" yields null even though sQuadatoLanguage would
        /// map it to "1031".
        /// </summary>
        public static string sTranslate(string lng, string key)
        {
            // Only a starting value. TryGetValue below writes to this variable on both hit and
            // miss, setting it to null on a miss, so the method returns null rather than an empty
            // string when nothing is found.
            string lTranslatedAlias = string.Empty;
            // The try covers both lookups. What it catches in practice is ArgumentNullException
            // from a null lng or a null key, because missing entries are reported through
            // TryGetValue's result rather than thrown.
            try
            {
                // The bool result of the inner TryGetValue is not used; hit and miss differ only
                // in whether the output is null. Every stored translation in the shown tables is a
                // non-null string literal, so a null result means the entry was not found.
                sExternalDescriptions(lng).TryGetValue(key, out lTranslatedAlias);
            }
            catch (Exception e)
            {
                // Wraps any failure in a plain Exception whose message names the key and language
                // and keeps the original as InnerException. A null argument shows up as an empty
                // spot in the message, because string concatenation treats null as empty. A caller
                // catching ArgumentNullException specifically will not see it at this level.
                throw new Exception("class LanguageTables.sTranslate invalid key " + key + " for language " + lng, e);
            }
            // The stored translation on a hit, null on a miss.
            return lTranslatedAlias;
        }
        /// <summary>
        /// Normalizes any locale id to one of the twenty ids that own a translation table. Regional
        /// variants fold onto their base language: "2055", "3079", "4103" and "5127" all give
        /// "1031"; "3082" and "2058" give "1034"; "2072" gives "1048". Ids that already own a table
        /// map to themselves. Anything not listed, such as "9999", an empty string or " 1031" with
        /// a leading space, returns m_DefaultLanguage, "1033". Every value in m_LanguageMapping is
        /// a key of m_ExternalDescriptions, so the result can always be passed straight to
        /// sTranslate.
        /// </summary>
        public static string sQuadatoLanguage(string key)
        {
            // wir überprüfen, ob der gegeebene Schlüssel von quadato verwendet wird
            string val = null;
            // One exact, case-sensitive string lookup with no trimming, numeric parsing or format
            // check, so "01031" or "1031 " does not match "1031". A null key makes TryGetValue
            // throw ArgumentNullException, which this method does not catch.
            if (!m_LanguageMapping.TryGetValue(key, out val))
            //wenn nicht, dann geben wir das Default zurück
            {
                // Reached for any unlisted string, including ones that are not numbers at all. The
                // same "1033" also comes from a real mapping, such as "2057" to "1033", so the
                // result alone does not show whether the input was recognised. The field is read
                // at call time, so this is the same value sDefaultLanguageId exposes.
                return m_DefaultLanguage;
            }
            //ansonsten das gefundene
            return val;
        }
        /// <summary>
        /// Returns the fixed culture name for a locale id from m_LanguageName, in underscore form
        /// such as "de_CH" for "2055", or with minus true in hyphen form such as "de-CH". Unlike
        /// sLanguageNames, it does not fold the id through sQuadatoLanguage first, so regional ids
        /// keep their region. For an id with no entry the result is null when minus is false. With
        /// minus true the id must have an entry, because the conversion below is applied to the
        /// looked-up value. A null key throws ArgumentNullException.
        /// </summary>
        public static string sLanguageName(string key, bool minus = false)
        {
            // TryGetValue below overwrites this with either the name or null.
            string val = null;
            // The found flag is not used; val itself carries the outcome, a name or null.
            m_LanguageName.TryGetValue(key, out val);
            // The hyphen form matches the spelling of CultureInfo names, for example "en-GB" for
            // "2057". The default false keeps the stored underscore form.
            if (minus)
            {
                // Every underscore is replaced, so "pt_BR" becomes "pt-BR". Stored names that
                // already contain a hyphen pass through unchanged.
                val = val.Replace('_', '-');
            }
            // Returned without trimming or case change.
            return val;
        }

        /// <summary>
        /// Converts a semicolon-separated list of locale ids into a semicolon-separated list of
        /// culture names, one per input element, in the same order. Each id is first folded through
        /// sQuadatoLanguage, so the name reflects the table language rather than the region:
        /// "1031;2055;9999" becomes "de_DE;de_DE;en_US". Duplicates are kept. An empty string still
        /// yields "en_US", because Split returns one empty element that falls back to the default,
        /// and a trailing semicolon likewise adds ";en_US". A null argument throws
        /// NullReferenceException at the Split call.
        /// </summary>
        public static string sLanguageNames(string keys)
        {
            // The output is built by repeated string concatenation, so each step copies the text
            // built so far.
            string myResult = string.Empty;
            // Splits on ';' only, without trimming or removing empty entries. "1031; 1040" gives "
            // 1040" as the second element, which sQuadatoLanguage does not recognise and turns
            // into "1033", so the result is "de_DE;en_US".
            var codes = keys.Split(new char[] { ';' });
            // One output name per element, empty elements included.
            foreach (var code in codes)
            {
                // The folded id is always one of the twenty table ids, each of which has an entry
                // in m_LanguageName, so the name lookup below never yields null here.
                string key = LanguageTables.sQuadatoLanguage(code);
                // The separator goes before every name except the first. Each appended name is
                // non-empty, so checking the length of the result is enough to tell whether a name
                // has already been written.
                if (myResult.Length > 0)
                {
                    // Uses the same separator as the input, so splitting the output on ';' gives
                    // names at the same positions as the input ids.
                    myResult += ";";
                }
                // The underscore form is requested explicitly, for example "ja_JP" for "1041"; the
                // hyphen option of sLanguageName is not used here.
                myResult += sLanguageName(key, false);
            }
            // A single id such as "2057" gives a single name, "en_US", with no separator.
            return myResult;
        }
    }
}
