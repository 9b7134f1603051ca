// Replacement of the CvEntitiesMsg message library, which is not served anywhere: the entity type
// enum only, since this project uses none of its values.
namespace CvEntitiesMsg
{
    public enum EntityType
    {
    }
}
