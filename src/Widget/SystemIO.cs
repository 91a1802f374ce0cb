/*
 * Hands the protocol to each user system IO value it holds.
 */
using System;
using SoldeRa.Communication.Protocol;

namespace SoldeRa.Widget
{
    /// <summary>
    /// Holds the user system IO values.
    /// </summary>
    public class SystemIO : AbstractWidget
    {
        public override void setProtocol(GenericProtocol protocol)
        {
            // Every item must be a BasicSystemIO; anything else makes the cast throw.
            for (int i = 0; i < ArrayContent.Count; i++)
            {
                ((BasicSystemIO)ArrayContent[i]).setProtocol(protocol);
            }
        }
    }
}
