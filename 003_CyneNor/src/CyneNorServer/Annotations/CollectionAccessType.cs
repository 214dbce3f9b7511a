/*
 * Collection access flags; UpdatedContent, 6, is ModifyExistingContent (2) plus bit 4.
 */
using System;

namespace CyneNorServer.Annotations
{
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = 6
    }
}
