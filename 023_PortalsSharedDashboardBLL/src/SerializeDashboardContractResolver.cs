/*
 * Customizes Newtonsoft.Json serialization so that a Row drops one of its widget properties,
 * chosen by the display flag given to the constructor; every other type keeps its default property
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Portals.Shared.Dashboard.BLL
{

    public class SerializeDashboardContractResolver : DefaultContractResolver
    {
        private readonly Boolean _isDisplay;

        public SerializeDashboardContractResolver(Boolean isDisplay = false)
        {
            _isDisplay = isDisplay;
        }

        protected override IList<JsonProperty> CreateProperties(
            Type type,
            MemberSerialization memberSerialization
        )
        {
            var properties = base.CreateProperties(type, memberSerialization);

            if (type == typeof(Row))
            {
                // The template becomes "WidgetIDs" in display mode and "Widgets" otherwise, so
                // display output omits WidgetIDs and default output omits Widgets.
                var exclude = "Widget{0}";
                if (_isDisplay) exclude = string.Format(exclude, "IDs");
                else exclude = string.Format(exclude, "s");

                // The match is on the serialized name, so renaming that property in JSON would
                // stop it from being excluded.
                properties = properties
                    .Where(p => p.PropertyName != exclude)
                    .ToList();
            }

            return properties;
        }
    }
}
