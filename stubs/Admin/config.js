// Stand-in for the web product's Admin folder config.js: only the lines that SettingsTool rewrites.
var Config = {
ResourceUrl:"http://localhost:5001",
ApiUrl:"http://localhost:5000"
};
