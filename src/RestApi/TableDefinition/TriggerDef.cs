/*
 * Declares no properties of its own, so it serializes only the members that ClassDef defines.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class TriggerDef : ClassDef
    {
    }
}
