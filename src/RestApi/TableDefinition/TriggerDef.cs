using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class TriggerDef : RestApi.TableDefinition.ClassDef
    {
    }
}
