<%@ WebService Language="C#" Class="a2im_web.HRElemFactoryWS" %>
