/*
 * Contract for an item with a settable id, name and EtlModelType kind.
 */
namespace Selvivik.Entities
{
    public interface IETLTestCaseModel
    {
        int Id { get; set; }
        string Name { get; set; }
        EtlModelType ModelType { get; set; }
    }
}
