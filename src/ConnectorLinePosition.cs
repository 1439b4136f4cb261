using System;

namespace BriteZo.iOS
{
    public enum ConnectorLinePosition
    {
        Center,
        Auto
    }
}
