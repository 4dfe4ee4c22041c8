/*
 * Holds per-view settings that AttributeView reads: its caption and visible index, and create and
 * update roles that replace the attribute's roles when they are non-empty.
 */
namespace TalbeVia.Repository
{
    using TalbeVia.Repository.Interfaces;

    internal sealed class AttributeOverlay : IOverlay
    {

        public string Name { get; set; }

        public string Caption { get; set; }

        public int VisibleIndex { get; set; }
        
        public string CreateRole { get; set; }
        
        public string UpdateRole { get; set; }
    }
}
