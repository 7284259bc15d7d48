<%@ Control Language="C#" %>
<div id="alerts" class="alerts" data-bind="foreach: alerts"></div>
