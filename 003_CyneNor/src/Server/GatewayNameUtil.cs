namespace CyneNor.Server
{
    public static class GatewayNameUtil
    {
        public static string GetGatewayName(string input, int intInput = 0)
        {
            // sometime we have only int, but mostly we start with string
            var name = intInput == 0 ? Utility.StrToInt(input) : intInput;
            return name == 0 ? input : ((GatewayName)name).ToString();
        }
    }
}
