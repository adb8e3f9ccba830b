/*
 * Links a diagram group to the IDs of its default person and default text.
 */
namespace RelationshipDepict.ReadOnly
{
    public class DiagramDefaultStyleRelationModel
    {
        //图谱群组
        public string DiagramId { get; set; }
        //对应的默认人员ID
        public string DefaultPersonId { get; set; }
        //对应的默认文本
        public string DefaultTextId { get; set; }

    }
}
