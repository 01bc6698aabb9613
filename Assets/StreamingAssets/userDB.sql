-- 用户库：构建时由 sqlite3 生成 StreamingAssets/userDB.json，表为空
-- myLoveCY：收藏的成语，第二列由 addToMyCyBook 填 '1'
CREATE TABLE myLoveCY (name TEXT, flag TEXT);
-- myPrize_tb：列顺序即 savePrizes 插入的顺序
CREATE TABLE myPrize_tb (name TEXT, prize_code TEXT, type TEXT, chapterNum INTEGER, levelNum INTEGER, finish_state TEXT);
