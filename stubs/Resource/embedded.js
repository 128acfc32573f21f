// Stand-in for the web product's Resource folder embedded.js: only the lines that SettingsTool rewrites.
var __apiUrl = "http://localhost:5000";
var __resourceUrl = "http://localhost:5001";
var __maxUploadFileSize = 10;
