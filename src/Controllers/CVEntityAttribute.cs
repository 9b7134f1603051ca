/*
 * Attribute that stores a CvEntitiesMsg.EntityType given at construction in a private property.
 */
using System;

namespace CV.WebServer.Controllers
{
    public class CVEntityAttribute : System.Attribute
    {
        private CvEntitiesMsg.EntityType EntityType { get; }
        public CVEntityAttribute(CvEntitiesMsg.EntityType entityType)
        {
            EntityType = entityType;
        }
            
    }
}
