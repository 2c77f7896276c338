<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.NumberOfViews" %>
<div class="WikiElement NumberOfViews">Views: <span class="Count"><%# NumViews %></span></div>
