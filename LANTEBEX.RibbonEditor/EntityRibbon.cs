using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using LANTEBEX.RibbonEditor.CRMService;

namespace LANTEBEX.RibbonEditor
{
    /// <summary>
    /// Callback handed the result of a solution import.
    /// </summary>
    public delegate void RequestCompletedDel(object sender, ExecuteCompletedEventArgs e);

    /// <summary>
    /// Callback handed the result of deleting an existing solution, or of its lookup when none
    /// exists.
    /// </summary>
    public delegate void RequestCompletedDelete(object sender, AsyncCompletedEventArgs e);

    /// <summary>
    /// The ribbon parts of one entity that go into a solution package.
    /// </summary>
    public class EntityRibbon
    {
        public string EntityName { get; set; }
        public string LogicalName { get; set; }
        public bool Maingrid { get; set; }
        public bool Subgrid { get; set; }
        public List<XElement> CustomAction { get; set; }
        public List<XElement> CommandDefinition { get; set; }
        public List<XElement> EnableRule { get; set; }
        public List<XElement> DisplayRule { get; set; }
    }
}
