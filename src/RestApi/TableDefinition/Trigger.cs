/*
 * Declares two empty TriggerDef subclasses that add no members, so they differ only by type.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class ForceCacheUpdate : TriggerDef
    {
        #region PROPERTIES

        #endregion PROPERTIES
    }

    class ForceFileUpdate : TriggerDef
    {
        #region PROPERTIES

        #endregion PROPERTIES
    }
}
