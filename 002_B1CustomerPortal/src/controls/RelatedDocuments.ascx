<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.RelatedDocuments" %>
<div class="related-documents"></div>
