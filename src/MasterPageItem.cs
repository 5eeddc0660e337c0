/*
 * Menu entry data: a title, an icon source and the page type to open.
 */
using System;

namespace Welvano
{
    public class MasterPageItem
    {
        public string Title { get; internal set; }
        public string IconSource { get; internal set; }
        public Type TargetType { get; internal set; }

    }
}
