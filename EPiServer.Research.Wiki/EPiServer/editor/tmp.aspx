<%@ Page Language="C#" Inherits="EPiServer.editor.tmp" %>
<!DOCTYPE html>
<html>
<head><title></title></head>
<body></body>
</html>
