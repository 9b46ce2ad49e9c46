// Host stand-in: the ids of the project and page properties the parts use (not the real platform's numbers).
// The project's page counter and hierarchy counter are one id; the off-page reference numbers are the page counters.
namespace Quadato.DorvaLix.DataModel.Properties
{
    public partial class Project : AnyPropertyId
    {
        public Project(int id) : base(id) { }

        public static readonly Project FunctionalAssignment = new Project(1100), Plant = new Project(1200), PlaceOfInstallation = new Project(1300),
            Location = new Project(1400), InstallationNumber = new Project(1500), DocumentType = new Project(1600),
            AdditionalInformationField = new Project(1700), PageCounter = new Project(1800), PROJ_HIERARCHY_COUNTER = PageCounter,
            PROJ_HIERARCHY_CODEDSEPARATORS = new Project(10018);
    }

    public partial class Page : AnyPropertyId
    {
        public Page(int id) : base(id) { }

        public static readonly Page
            Functional_Designation_Part1 = new Page(1101), Functional_Designation_Part2 = new Page(1102), Functional_Designation_Part3 = new Page(1103),
            Functional_Designation_Part4 = new Page(1104), Functional_Designation_Part5 = new Page(1105), Functional_Designation_Part6 = new Page(1106),
            Functional_Designation_Part7 = new Page(1107), Functional_Designation_Part8 = new Page(1108), Functional_Designation_Part9 = new Page(1109),
            Functional_Designation_Part10 = new Page(1110),
            High_level_function_part1 = new Page(1201), High_level_function_part2 = new Page(1202), High_level_function_part3 = new Page(1203),
            High_level_function_part4 = new Page(1204), High_level_function_part5 = new Page(1205), High_level_function_part6 = new Page(1206),
            High_level_function_part7 = new Page(1207), High_level_function_part8 = new Page(1208), High_level_function_part9 = new Page(1209),
            High_level_function_part10 = new Page(1210),
            Place_of_Installation_1 = new Page(1301), Place_of_Installation_2 = new Page(1302), Place_of_Installation_3 = new Page(1303),
            Place_of_Installation_4 = new Page(1304), Place_of_Installation_5 = new Page(1305), Place_of_Installation_6 = new Page(1306),
            Place_of_Installation_7 = new Page(1307), Place_of_Installation_8 = new Page(1308), Place_of_Installation_9 = new Page(1309),
            Place_of_Installation_10 = new Page(1310),
            Location_1 = new Page(1401), Location_2 = new Page(1402), Location_3 = new Page(1403), Location_4 = new Page(1404), Location_5 = new Page(1405),
            Location_6 = new Page(1406), Location_7 = new Page(1407), Location_8 = new Page(1408), Location_9 = new Page(1409), Location_10 = new Page(1410),
            Installation_Number = new Page(1501), Document_type = new Page(1601),
            User_defined_1 = new Page(1701), User_defined_2 = new Page(1702), User_defined_3 = new Page(1703), User_defined_4 = new Page(1704),
            User_defined_5 = new Page(1705), User_defined_6 = new Page(1706), User_defined_7 = new Page(1707), User_defined_8 = new Page(1708),
            User_defined_9 = new Page(1709), User_defined_10 = new Page(1710),
            PAGE_COUNTER = new Page(1801), PAGE_SUBCOUNTER = new Page(1802),
            Offpage_reference_number = PAGE_COUNTER, Offpage_reference_number_Part2 = PAGE_SUBCOUNTER,
            WRITEPROTECTED = new Page(1901), WRITEPROTECTED_AUTOMATIC = new Page(1902), PAGE_AUTO_CREATED_INFO = new Page(1903),
            PAGE_SOLUTION = new Page(1904), PAGE_SCALE = new Page(1905), PAGE_NOMINATIOMN = new Page(1906);
    }
}
