/*
 * Holds a gateway code and gets its display text from Dic.Get, which ToString also returns.
 */
using CyneNor.Server;

namespace CyneNor
{
    public class Gateway
    {
        public GatewayName Code { get; set; }

        public string Text
        {
            // The key joins "Gateway" with the code's string form, so a code printing as Card
            // gives "GatewayCard".
            get { return Dic.Get("Gateway" + this.Code, this.Code.ToString()); }
        }

        public Gateway(GatewayName code)
        {
            Code = code;
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
