/*
 * Holds one related field: its control and label as untyped objects, its field code and its block
 * number.
 */
using System;

namespace WFCoreLib.HelpersandExtensions
{
    public class relationShipFields
    {
        public Object txtRelationShipControl;
        public Object lblRelationShipLabel;
        public String FieldCode;
        public int blockNumber;
    }
}
