<%@ Application Inherits="a2im_web.Global" %>
