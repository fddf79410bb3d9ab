// The Flash page's runtime (resources:SkinCompiler/FlexMimicRuntime.js, put into the page's head by
// FlexSkinCompiler): the toolbar's buttons drive the movie (object or embed "mimicmovie") through
// the calls its ExternalInterface offers, and the section list and links move between pages.
function FMimicMovie() { return document.getElementById("mimicmovie") || document.getElementsByName("mimicmovie")[0]; }
function FMimicCall(name) { var m = FMimicMovie(); if (m && m[name]) m[name](); }
function FMimicPause() { FMimicCall("Pause"); }
function FMimicGotoFirst() { FMimicCall("GotoFirst"); }
function FMimicGotoNext() { FMimicCall("GotoNext"); }
function FMimicGotoPrev() { FMimicCall("GotoPrev"); }
function FMimicGotoLast() { FMimicCall("GotoLast"); }
function FMimicAboutBox(td) { window.open(td.getAttribute("mcAboutPage"), "About", td.getAttribute("mcAboutWindowCommands") || ""); }
function FMimicHomePage(td) { window.open(td.getAttribute("mcHome")); }
function FMimicGotoSection(td) { if (td.getAttribute("mcSection")) window.location.href = td.getAttribute("mcSection"); }
function FMimicOnSelectSection(select) { if (select.value) window.location.href = select.value; }
